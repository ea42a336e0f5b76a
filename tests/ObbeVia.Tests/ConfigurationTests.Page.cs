using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Threading;
using System.Threading.Tasks;
using Axis.UI.Mvvm;
using Axis.Vapix.Param;
using Axis.Vapix.Simulation;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.CollectionChanges.Private;
using CameraCompanion.Cameras.ErrorStatus.Private;
using CameraCompanion.Cameras.ImageSettings.Private;
using CameraCompanion.Cameras.Private;
using CameraCompanion.Cameras.Rotation;
using CameraCompanion.Cameras.Rotation.Private;
using CameraCompanion.Cameras.Status.Private;
using CameraCompanion.Common.Service.Cache.Private;
using CameraCompanion.Common.UI.Scheduling.UI.Scheduling;
using CameraCompanion.Configuration.Caching;
using CameraCompanion.Configuration.Caching.Private;
using CameraCompanion.Configuration.ConfigurationTasks;
using CameraCompanion.Configuration.Operations.Private;
using CameraCompanion.Configuration.Private;
using CameraCompanion.Configuration.Private.Cameras.Private;
using CameraCompanion.Configuration.Private.Cameras.Private.GeneralSettings;
using CameraCompanion.Configuration.Private.Cameras.Private.Recordings;
using CameraCompanion.Configuration.Private.Cameras.Private.Status;
using CameraCompanion.Configuration.Validators.Private;
using CameraCompanion.Configuration.Validators.Private.Notification;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Devices.CollectionChanges.Private;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.DeviceConnection.Private;
using CameraCompanion.Devices.Refresh.Private;
using CameraCompanion.Devices.Storage;
using CameraCompanion.Devices.Storage.Private;
using CameraCompanion.Media.Audio.Configuration.Private;
using CameraCompanion.Media.StreamingSessions.Private;
using CameraCompanion.NonCameraDevices.Private;
using CameraCompanion.Recordings.Profiles.Settings.Private;
using CameraCompanion.SecurityMode;
using CameraCompanion.Settings;
using CameraCompanion.Sites;
using CameraCompanion.Sites.Access;
using CameraCompanion.Sites.Access.Password;
using CameraCompanion.Sites.Access.User;
using CameraCompanion.Sites.Access.User.Private.CameraUsers.Private;
using CameraCompanion.Sites.InternetSites;
using CameraCompanion.Sites.Private;
using CameraCompanion.Wrappers.Vapix.Param;
using Xunit;
using Convert = CameraCompanion.Configuration.Private.Cameras.Private.Convert;

namespace ObbeVia.Tests
{
    /// <summary>
    /// The camera page's panel of one simulated camera, joined as the container joins it. (The page view model and the
    /// dialog windows hold WPF types, which do not load under Mono: the page's list and the dialogs' ShowDialog are
    /// followed by reading.)
    /// </summary>
    public class ConfigurationPageTests
    {
        private const string Serial = "ACCC8E000011";

        private class Page
        {
            public CameraService Cameras;
            public CameraSelectionService Selection;
            public ConfigurationService Configuration;
            public RefreshCameraOperation Refresh;
            public CameraConfigurationViewModel Panel;
            public Camera Camera => Cameras.Cameras.Single();

            /// <summary>Runs a configuration of the camera that reads its caches anew from the device.</summary>
            public Task<bool> RefreshAsync() => Configuration.ConfigureCameraAsync(Camera, _ => { }, Refresh);
        }

        private static Page CameraPage()
        {
            SimulatedDevices.Reset();
            var store = new Store();
            T In<T>(T setting) where T : Common.Settings.ISetting { setting.SetSettingsService(store); return setting; }
            var page = new Page();
            var changes = new DeviceCollectionChangeMediator();
            var passwords = new PasswordService(In(new SitePassword()), new StringProtector());
            var admin = In(new CameraAdminUserName());
            store.WriteSetting(admin, "root");
            var users = new CurrentUserService(admin, In(new CameraOperatorUserName()), In(new CameraViewerUserName()));
            var session = new SiteSession(passwords, users, new Common.Mediating.Private.Mediator());
            session.StartSession(UserAccessLevel.Administrator, "pass", false);
            var list = new CameraListSettingService(In(new CameraList()), new CamerasPerSiteLimitService(In(new CameraLimit())));
            list.AddRange(new[] { new StoredCamera(CameraId.NewId(), "Door", "127.0.0.11", 80, null, Serial, 0) });
            var composer = new CameraListComposer(null, new NetworkCredentialsService(users, passwords), null);
            page.Cameras = new CameraService(list, composer, Enumerable.Empty<ICameraSettingHandler>(), session, changes);
            var errors = new CameraErrorService(null);
            var status = new ConfigurationStatusService(errors, page.Cameras, changes);
            var validator = new ValidatorService(Enumerable.Empty<IConfigurationValidatorPlugin>(), page.Cameras, errors, status,
                                                 new ValidationRequestedMediator(status), null);
            page.Configuration = new ConfigurationService(status, errors, new ConfigurationLocker<string>(), page.Cameras, changes, changes, null, null,
                validator, changes, changes, new NonCameraDeviceSettingService(In(new NonCameraDeviceList()), changes, session), null, null);
            page.Selection = new CameraSelectionService(new DeviceSelectionMediator(), page.Cameras);

            var connections = new DeviceConnectionInfoCache();
            connections.AddOrUpdate(new DeviceConnectionInfo(Serial, "127.0.0.11", new SecurityModeInfo(80, 443, SecurityModePolicies.Http)));
            var converter = new ToVapixDeviceConverter(new Lazy<IConnectionInfoProvider>(() => new ConnectionInfoProvider(connections, new DeviceConnectionInfoConverter(null, null, null))), null, In(new UseHttp()));
            var param = new ParamClientWrapper(new ParamClient(), converter);
            var rotation = new RotationSupportCache(new TaskCache<string, bool>(new Common.SystemServices.TimeSource()));
            var plugin = new ParameterCachePlugin(param, page.Cameras, new ICameraParameterCache[0], new IDeviceParameterCache[] { rotation });
            page.Refresh = new RefreshCameraOperation(new CacheRefreshService(new DeviceCacheService(new IDeviceCachePlugin[0]),
                new CameraCacheService(page.Cameras, new ICachePlugin[] { plugin }, new ConfigurationLocker<Camera>()), new RemovingCancellationProvider(changes, changes)));

            var disposer = new Disposer(changes);
            var mediator = new Common.Mediating.Private.Mediator();
            var renamer = new CameraRenamer(changes, changes, list, composer, new LocalSite());
            var connectionStatus = new ConnectionStatusService(new MonitoredDevices(), null, null, errors, new StreamingSessionService(_ => null, null, null, null, null));
            page.Panel = new CameraConfigurationViewModel(page.Camera,
                id => new OpenVideoSettingsDialogCommand(id, page.Cameras, status, null, null, null, null),
                id => null, id => null, id => null,
                camera => new CameraNameViewModel(camera, renamer, page.Cameras, disposer),
                p => new StatusViewModel(p, status, id => null, null, page.Cameras, disposer),
                p => new ToggleRecordingViewModel(p, status, null, null, null, mediator, disposer),
                id => new StorageSettingsViewModel(id, i => new OpenStorageDialogCommand(i, null, null, null, status, new NoRequery(), changes, null,
                    page.Cameras, new Immediate(), null, page.Configuration, null), status, null, null, page.Cameras),
                camera => new AudioConfigurationViewModel(camera, status, disposer),
                null, connectionStatus, disposer, null, null,
                new RotateClockwiseCommand(page.Selection, page.Cameras, status, page.Configuration, new RotationService(param), null, rotation),
                new RotateCounterclockwiseCommand(page.Selection, page.Cameras, status, page.Configuration, new RotationService(param), null, rotation),
                new OpenImageSettingsDialogCommand(null, null, null, null, status, page.Selection, page.Cameras, new NoRequery(), mediator, page.Configuration, null, null, null),
                null, null, null, null, null, null);
            return page;
        }

        [Fact]
        public async Task CameraPanel_ConfiguredCamera_OpensItsStorageVideoSettingsAndRemoveAndTakesANewName()
        {
            var page = CameraPage();
            var panel = page.Panel;
            Assert.False(panel.OpenVideoSettingsDialogCommand.CanExecute(null));

            Assert.True(await page.RefreshAsync());

            Assert.Equal(ConfigurationStatus.Ok, panel.StatusViewModel.Status);
            // The status panel's storage button is the camera's storage command.
            Assert.Same(panel.StorageSettingsViewModel.OpenStorageDialogCommand, panel.StatusViewModel.OpenStorageDialogCommand);
            Assert.True(((System.Windows.Input.ICommand)panel.StorageSettingsViewModel.OpenStorageDialogCommand).CanExecute(null));
            Assert.True(panel.OpenVideoSettingsDialogCommand.CanExecute(null));
            // What the remove dialog is given for the selected row.
            var removable = Convert.To(panel);
            Assert.Equal(page.Camera.Id, removable.Camera.Id);
            Assert.False(removable.HasActiveRecordings);

            ((CameraNameViewModel)panel.CameraNameViewModel).Name = "Entrance";
            Assert.Equal("Entrance", page.Camera.Name);
        }

        [Fact]
        public async Task CameraPanel_SelectedCamera_OffersImageSettingsAndRotateWhereTheCameraTurns()
        {
            var page = CameraPage();
            var rotate = (IRotateCommand)page.Panel.RotateCounterclockwiseCommand;
            var imageSettings = page.Panel.OpenImageSettingsDialogCommand;
            Assert.True(await page.RefreshAsync());
            Assert.False(rotate.CanExecute());
            Assert.False(imageSettings.CanExecute());

            // The list selects the row whose button is pressed.
            page.Selection.SelectCamera(page.Camera.Id);
            Assert.True(rotate.CanExecute());
            Assert.True(imageSettings.CanExecute());

            // A camera that offers one rotation only is not rotated.
            SimulatedDevices.TryFindBySerialNumber(Serial).SetParameter("Properties.Image.Rotation", "0");
            Assert.True(await page.RefreshAsync());
            Assert.False(rotate.CanExecute());
            Assert.True(imageSettings.CanExecute());
            SimulatedDevices.Reset();
        }

        private class Immediate : ISchedulerProvider
        {
            public IScheduler GetScheduler() => Scheduler.Immediate;
        }

        private class NoRequery : ICommandManagerService
        {
            public void InvalidateRequerySuggested() { }
        }

        private class UseHttp : Common.Settings.ApplicationSetting<bool>, IUseHttpSetting
        {
            public UseHttp() : base(false) { }
        }

        /// <summary>A site kept on this computer only: there is nothing to synchronize.</summary>
        private class LocalSite : IInternetSiteSyncService
        {
            public Task SynchronizeAsync(bool incrementLocalVersion, CancellationToken ct) => Task.CompletedTask;
            public Task<bool> SynchronizeCurrentSiteAsync(bool incrementLocalVersion, CancellationToken ct = default) => Task.FromResult(true);
            public Task SynchronizeSiteListAsync(CancellationToken ct = default) => Task.CompletedTask;
            public void SynchronizeCurrentSiteWithLocalInternetSettings() { }
        }

        private class Store : Common.Settings.ISettingsService
        {
            private readonly Dictionary<object, object> values = new Dictionary<object, object>();
            public T ReadSetting<T>(Common.Settings.IReadSetting<T> setting, T defaultValue) => values.TryGetValue(setting, out var v) ? (T)v : defaultValue;
            public void WriteSetting<T>(Common.Settings.IReadSetting<T> setting, T value) => values[setting] = value;
        }
    }
}
