using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Axis.Vapix.ApiDiscovery;
using Axis.Vapix.BasicDeviceInformation;
using Axis.Vapix.Disks;
using Axis.Vapix.NetworkSettings;
using Axis.Vapix.Nvr.Discovery;
using Axis.Vapix.Nvr.ExternalDevice;
using Axis.Vapix.Nvr.Info;
using Axis.Vapix.Nvr.Storage;
using Axis.Vapix.Param;
using Axis.Vapix.Simulation;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Api.Private;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Devices.CollectionChanges.Private;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.DeviceConnection.Private;
using CameraCompanion.Devices.Nvr.Private;
using CameraCompanion.Devices.Private;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Devices.Storage;
using CameraCompanion.Devices.Storage.NetworkStorage;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage.Private;
using CameraCompanion.Devices.Storage.NetworkStorage.Wizard;
using CameraCompanion.Devices.Storage.Nvr.Private;
using CameraCompanion.Devices.Storage.Private;
using CameraCompanion.Devices.Storage.Private.Configuration;
using CameraCompanion.Devices.Storage.Private.Configuration.NetworkStorage;
using CameraCompanion.NonCameraDevices;
using CameraCompanion.NonCameraDevices.Private;
using CameraCompanion.Recordings.RecordedVideoProvider.Private;
using CameraCompanion.SecurityMode;
using CameraCompanion.Settings;
using CameraCompanion.SetupWizard;
using CameraCompanion.Sites;
using CameraCompanion.Sites.Access;
using CameraCompanion.Sites.Access.Password;
using CameraCompanion.Sites.Access.User;
using CameraCompanion.Sites.Access.User.Private.CameraUsers.Private;
using CameraCompanion.Sites.Private;
using CameraCompanion.Wrappers.Vapix.BasicDeviceInformation.Private;
using CameraCompanion.Wrappers.Vapix.Disks.Private;
using CameraCompanion.Wrappers.Vapix.NetworkSettings.Private;
using CameraCompanion.Wrappers.Vapix.Param;
using Common.Security.Private;
using Xunit;
using NvrSystemService = CameraCompanion.Devices.Nvr.System.Private.NvrSystemService;
using NvrConnectedDevicesService = CameraCompanion.Devices.Nvr.ConnectedDevices.Private.NvrConnectedDevicesService;
using RecorderInfoWrapper = CameraCompanion.Wrappers.Vapix.Nvr.Info.Private.NvrInfoClientWrapper;

namespace ObbeVia.Tests
{
    /// <summary>Storage dialog: the network share and recorder panels and the add-recorder / add-share dialog.</summary>
    public class StoragePanelsTests
    {
        private const string RecorderSerial = "ACCC8E000099";

        private class Store : Common.Settings.ISettingsService
        {
            private readonly Dictionary<object, object> values = new Dictionary<object, object>();
            public T ReadSetting<T>(Common.Settings.IReadSetting<T> setting, T defaultValue) => values.TryGetValue(setting, out var v) ? (T)v : defaultValue;
            public void WriteSetting<T>(Common.Settings.IReadSetting<T> setting, T value) => values[setting] = value;
        }

        private class UseHttp : Common.Settings.ApplicationSetting<bool>, IUseHttpSetting
        {
            public UseHttp() : base(false) { }
        }

        /// <summary>The dialog as the program builds it, on a logged-in site holding the simulated recorder when asked.</summary>
        private static AddNetworkShareWizardDialogViewModel Dialog(bool withRecorder)
        {
            var store = new Store();
            T In<T>(T setting) where T : Common.Settings.ISetting { setting.SetSettingsService(store); return setting; }
            var passwords = new PasswordService(In(new SitePassword()), new StringProtector());
            var admin = In(new CameraAdminUserName());
            store.WriteSetting(admin, "root");
            var users = new CurrentUserService(admin, In(new CameraOperatorUserName()), In(new CameraViewerUserName()));
            var session = new SiteSession(passwords, users, new Common.Mediating.Private.Mediator());
            session.StartSession(UserAccessLevel.Administrator, "pass", false);

            var recorderInfo = new DeviceConnectionInfo(RecorderSerial, "127.0.0.19", new SecurityModeInfo(80, 443, SecurityModePolicies.Http | SecurityModePolicies.Https));
            var connections = new DeviceConnectionInfoCache();
            connections.AddOrUpdate(recorderInfo);
            var recorders = new NonCameraDeviceSettingService(In(new NonCameraDeviceList()), new DeviceCollectionChangeMediator(), session);
            if (withRecorder)
            {
                recorders.AddOrUpdate(new[] { new NonCameraDevice("Recorder", recorderInfo, ProductType.PritaRo) });
            }

            var factory = new DeviceFactory(connections, new NetworkCredentialsService(users, passwords), null, (s, c) => new Device(s, c));
            var provider = new ConnectionInfoProvider(connections, new DeviceConnectionInfoConverter(null, null, null));
            var converter = new ToVapixDeviceConverter(new Lazy<IConnectionInfoProvider>(() => provider), null, In(new UseHttp()));
            var basicInfo = new BasicDeviceInformationClientWrapper(new BasicDeviceInformationClient(), converter);
            var apis = new ApiService(new ApiDescriptionsRetriever(new ApiDiscoveryClient(), new ParamClientWrapper(new ParamClient(), converter), new InfoClient(), basicInfo), converter);
            var selectable = new SelectableNvrProvider(new NvrStorageService(new StorageClient(), converter, apis, new ExternalDeviceClientV2()),
                new NvrConnectedDevicesService(new NetworkSettingsClientWrapper(new NetworkSettingsClient(), converter), new DiscoveryClient(), converter, factory, apis),
                new NvrSystemService(apis, new RecorderInfoWrapper(new InfoClient(), converter, apis), basicInfo, new DiskClientWrapper(new DiskClient(), null, converter, null, null, apis, null), converter));
            return new AddNetworkShareWizardDialogViewModel(new AddNetworkShareWizardParams(new List<IWizardStorageCameraViewModel>(), "pass"),
                new NvrService(recorders, factory, session, connections), selectable, recorders, new StreamStorageFactory(new SecurePasswordGenerator()), In(new NetworkShareName()),
                new ShareWizardTests.LoadablePages(In(new NetworkShareName()), null));
        }

        /// <summary>The site's recorder is offered and picked first; no shared folder goes with it.</summary>
        [Fact]
        public async Task AddRecorderDialog_OffersTheSiteRecorder()
        {
            SimulatedDevices.Reset();
            var dialog = Dialog(true);

            await dialog.OnLoadedAsync();

            var recorder = Assert.Single(dialog.Nvrs);
            Assert.Equal("Recorder", recorder.Name);
            Assert.Equal(RecorderSerial, recorder.NvrDevice.SerialNumber);
            Assert.Same(recorder, dialog.TryGetSelectedNvr());
            Assert.Null(dialog.GetShareInformation("ACCC8E000011"));
        }

        /// <summary>A site without recorders opens on the shared folder; the wizard pages for a share entered
        /// manually (discovery, manual entry, summary) give what the camera gets.</summary>
        [Fact]
        public async Task AddShareDialog_OnASiteWithoutRecorders_GivesTheEnteredSharedFolder()
        {
            var dialog = Dialog(false);

            await dialog.OnLoadedAsync();
            await dialog.NavigateToNextAsync();
            ((CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Private.Discovery.INetworkShareDiscoveryControlViewModel)dialog.CurrentPage).IsEnteringManually = true;
            await dialog.NavigateToNextAsync();
            var manual = (CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Private.AddManually.INetworkShareControlViewModel)dialog.CurrentPage;
            Assert.False(manual.CanNavigateToNext);
            manual.Address = " 127.0.0.30 ";
            manual.ShareName = "recordings";
            manual.UserName = "nas";
            manual.Password = "secret";
            await dialog.NavigateToNextAsync();
            Assert.IsAssignableFrom<CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Private.Information.INetworkShareInfoControlViewModel>(dialog.CurrentPage);
            await dialog.NavigateToNextAsync();

            Assert.True(dialog.IsWizardFinished);
            Assert.True(dialog.IsNetworkShareSelected);
            Assert.Null(dialog.TryGetSelectedNvr());
            var share = dialog.GetShareInformation("ACCC8E000011");
            Assert.Equal("ACC_Share (//127.0.0.30/recordings)", share.ToString());
            Assert.Equal("secret", share.Password);
        }

        private static NetworkShareControlViewModel SharePanel(StorageConfiguration configuration)
        {
            var configurations = new Dictionary<StorageConfiguration, IList<Camera>> { [configuration] = new List<Camera>() };
            var camera = new Camera(CameraId.NewId(), "Entrance", "ACCC8E000011", new NetworkCredential("root", "pass"), 0);
            var parameters = new StorageControlParameters(camera, null, () => { }, configurations, () => { }, () => 30);
            // The camera records to itself, as configuring the share leaves it.
            var recordedVideo = new RecordedVideoProviderService(null, null, new DeviceCollectionChangeMediator(), null);
            recordedVideo.AddOrUpdate(camera.SerialNumber, camera.SerialNumber);
            return new NetworkShareControlViewModel(parameters, new NvrIdentifier(), null, null, null, recordedVideo, null, null);
        }

        /// <summary>A share only entered (no disk on the camera yet) is shown as ready to install, with its path and user.</summary>
        [Fact]
        public void NetworkSharePanel_ShareNotYetOnTheCamera_IsReadyToInstall()
        {
            var panel = SharePanel(new StorageConfiguration(new NetworkShareInfo("ACC_Share", "127.0.0.30", "recordings", "nas", "secret"), false));

            Assert.Equal(CameraCompanion.Properties.Resources.StorageDialogViewModel_OkToInstall, panel.StatusText);
            Assert.Equal("//127.0.0.30/recordings", panel.Path);
            Assert.Equal("nas", panel.UserName);
            Assert.True(panel.IsConfigurationOk);
            Assert.True(panel.IsNetworkShare);
            Assert.Equal(string.Empty, panel.StorageSize);
        }

        /// <summary>A share disk in use shows its state from the disk (here full) and its size, from 1000 GB in TB.</summary>
        [Fact]
        public void NetworkSharePanel_ShareDiskInUse_ShowsItsStateAndSize()
        {
            var disk = new Disk(Disk.NetworkShareId, "share", 2_000_000_000, 1000, 0, 0, CleanupPolicy.None, DiskStatus.Ok,
                true, false, false, DiskFileSystem.Ext4, "NetworkShare", default(RequiredFileSystem), true, false);
            var panel = SharePanel(new StorageConfiguration(disk, false));

            Assert.Equal(CameraCompanion.Properties.Resources.StorageDialogViewModel_StatusDiskFull, panel.StatusText);
            Assert.True(panel.ShowStatusAsLink);
            Assert.Equal(CameraCompanion.Properties.Resources.StorageDialog_StorageSizeTB.Replace("{0}", "2"), panel.StorageSize);
        }

        /// <summary>A share disk known with no share details shows no user.</summary>
        [Fact]
        public void NetworkSharePanel_ShareDiskWithoutShareDetails_ShowsNoUser()
        {
            var disk = new Disk(Disk.NetworkShareId, "share", 2_000_000_000, 1000, 0, 0, CleanupPolicy.None, DiskStatus.Ok,
                true, false, false, DiskFileSystem.Ext4, "NetworkShare", default(RequiredFileSystem), true, false);

            Assert.Equal(string.Empty, SharePanel(new StorageConfiguration(disk, false)).UserName);
        }
    }
}
