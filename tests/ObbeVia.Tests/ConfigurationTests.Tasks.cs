using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix.ApiDiscovery;
using Axis.Vapix.BasicDeviceInformation;
using Axis.Vapix.Nvr.ExternalDevice;
using Axis.Vapix.Nvr.Info;
using Axis.Vapix.Nvr.Storage;
using Axis.Vapix.Param;
using Axis.Vapix.Simulation;
using CameraCompanion.Cameras;
using CameraCompanion.Common.Service.Cache.Private;
using CameraCompanion.Configuration;
using CameraCompanion.Configuration.Caching.Nvr.Private;
using CameraCompanion.Configuration.Private.Cameras.Private.RemoveCameras;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Api.Private;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.DeviceConnection.Private;
using CameraCompanion.Devices.Nvr.Private;
using CameraCompanion.Devices.Private;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Devices.Storage.Nvr.Private;
using CameraCompanion.NonCameraDevices;
using CameraCompanion.NonCameraDevices.Private;
using CameraCompanion.SecurityMode;
using CameraCompanion.Settings;
using CameraCompanion.Sites;
using CameraCompanion.Sites.Access;
using CameraCompanion.Sites.Access.Password;
using CameraCompanion.Sites.Access.User;
using CameraCompanion.Sites.Access.User.Private.CameraUsers.Private;
using CameraCompanion.Sites.Private;
using CameraCompanion.Devices.CollectionChanges.Private;
using CameraCompanion.Wrappers.Vapix.BasicDeviceInformation.Private;
using CameraCompanion.Wrappers.Vapix.Param;
using Xunit;

namespace ObbeVia.Tests
{
    /// <summary>Configuration tasks on removing a camera: its storage device on the site's recorder.</summary>
    public class ConfigurationTasksTests
    {
        private const string CameraSerial = "ACCC8E000011";
        private const string RecorderSerial = "ACCC8E000099";

        [Fact]
        public async Task RemoveCamera_RecordingToTheSiteRecorder_DeletesTheCamerasStorageDeviceThere()
        {
            SimulatedDevices.Reset();
            var store = new Store();
            T In<T>(T setting) where T : Common.Settings.ISetting { setting.SetSettingsService(store); return setting; }
            var passwords = new PasswordService(In(new SitePassword()), new StringProtector());
            var admin = In(new CameraAdminUserName());
            store.WriteSetting(admin, "root");
            var users = new CurrentUserService(admin, In(new CameraOperatorUserName()), In(new CameraViewerUserName()));
            var session = new SiteSession(passwords, users, new Common.Mediating.Private.Mediator());
            session.StartSession(UserAccessLevel.Administrator, "pass", false);

            var modes = new SecurityModeInfo(80, 443, SecurityModePolicies.Http | SecurityModePolicies.Https);
            var recorderInfo = new DeviceConnectionInfo(RecorderSerial, "127.0.0.19", modes);
            var connections = new DeviceConnectionInfoCache();
            connections.AddOrUpdate(recorderInfo);
            var recorders = new NonCameraDeviceSettingService(In(new NonCameraDeviceList()), new DeviceCollectionChangeMediator(), session);
            recorders.AddOrUpdate(new[] { new NonCameraDevice("Recorder", recorderInfo, ProductType.PritaRo) });
            var factory = new DeviceFactory(connections, new NetworkCredentialsService(users, passwords), null, (s, c) => new Device(s, c));
            var nvrs = new NvrService(recorders, factory, session, connections);

            var provider = new ConnectionInfoProvider(connections, new DeviceConnectionInfoConverter(null, null, null));
            var useHttp = In(new UseHttp());
            var converter = new ToVapixDeviceConverter(new Lazy<IConnectionInfoProvider>(() => provider), null, useHttp);
            var apis = new ApiService(new ApiDescriptionsRetriever(new ApiDiscoveryClient(), new ParamClientWrapper(new ParamClient(), converter), new InfoClient(),
                new BasicDeviceInformationClientWrapper(new BasicDeviceInformationClient(), converter)), converter);
            var storage = new NvrStorageService(new StorageClient(), converter, apis, new ExternalDeviceClientV2());
            var recorder = nvrs.Devices.Single();
            Assert.True(await storage.CreateStorageDeviceAsync(recorder, CameraSerial, CancellationToken.None));

            var recorderStorages = new NvrDevicesCache(nvrs, new DeviceSerialLocker(), new OngoingTaskCache<string>(), storage);
            recorderStorages.Initialize(RecorderSerial);
            await recorderStorages.RefreshAsync(RecorderSerial, CancellationToken.None);
            var remover = new NvrStorageDeviceRemover(storage, recorderStorages, null, nvrs);
            var camera = new Camera(CameraId.NewId(), "Door", CameraSerial, new NetworkCredential("root", "pass"), 0);

            Assert.True(await remover.ExecuteAsync(camera, new RemoveCameraOptions(true, true, null), CancellationToken.None));
            Assert.Empty(await storage.ListStorageDevicesAsync(recorder, CancellationToken.None));
        }

        private class UseHttp : Common.Settings.ApplicationSetting<bool>, IUseHttpSetting
        {
            public UseHttp() : base(false) { }
        }

        private class Store : Common.Settings.ISettingsService
        {
            private readonly Dictionary<object, object> values = new Dictionary<object, object>();
            public T ReadSetting<T>(Common.Settings.IReadSetting<T> setting, T defaultValue) => values.TryGetValue(setting, out var v) ? (T)v : defaultValue;
            public void WriteSetting<T>(Common.Settings.IReadSetting<T> setting, T value) => values[setting] = value;
        }
    }
}
