using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix;
using Axis.Vapix.Param;
using Axis.Vapix.Simulation;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.CollectionChanges.Private;
using CameraCompanion.Cameras.ErrorStatus.Private;
using CameraCompanion.Cameras.Private;
using CameraCompanion.Cameras.Status.Private;
using CameraCompanion.Configuration.ConfigurationTasks;
using CameraCompanion.Configuration.Operations;
using CameraCompanion.Configuration.Operations.Private;
using CameraCompanion.Configuration.Private;
using CameraCompanion.Configuration.Private.Cameras.Private.GeneralSettings;
using CameraCompanion.Configuration.Private.Cameras.Private.Recordings;
using CameraCompanion.Configuration.Private.Cameras.Private.Recordings.Monitoring;
using CameraCompanion.Configuration.Private.Cameras.Private.Status;
using CameraCompanion.Configuration.Validators.Private;
using CameraCompanion.Configuration.Validators.Private.Notification;
using CameraCompanion.Devices.CollectionChanges.Private;
using CameraCompanion.NonCameraDevices.Private;
using CameraCompanion.Recordings.Info;
using CameraCompanion.Settings;
using CameraCompanion.Sites;
using CameraCompanion.Sites.Access;
using CameraCompanion.Sites.Access.Password;
using CameraCompanion.Sites.Access.User;
using CameraCompanion.Sites.Access.User.Private.CameraUsers.Private;
using CameraCompanion.Sites.InternetSites;
using CameraCompanion.Sites.Private;
using Xunit;

namespace ObbeVia.Tests
{
    /// <summary>The camera list page of the configuration: name, status and recording toggles of a camera.</summary>
    public class ConfigurationSettingsTests
    {
        private class Site
        {
            public DeviceCollectionChangeMediator Changes = new DeviceCollectionChangeMediator();
            public CameraListSettingService List;
            public CameraListComposer Composer;
            public CameraService Cameras;
            public ConfigurationStatusService Status;
            public ConfigurationService Configuration;
            public Camera Camera => Cameras.Cameras.Single();
        }

        /// <summary>A logged-in site holding one simulated camera, joined as the program joins it.</summary>
        private static Site LoggedInSite()
        {
            var store = new Store();
            T In<T>(T setting) where T : Common.Settings.ISetting { setting.SetSettingsService(store); return setting; }
            var site = new Site();
            var passwords = new PasswordService(In(new SitePassword()), new StringProtector());
            var admin = In(new CameraAdminUserName());
            store.WriteSetting(admin, "root");
            var users = new CurrentUserService(admin, In(new CameraOperatorUserName()), In(new CameraViewerUserName()));
            var session = new SiteSession(passwords, users, new Common.Mediating.Private.Mediator());
            session.StartSession(UserAccessLevel.Administrator, "pass", false);
            site.List = new CameraListSettingService(In(new CameraList()), new CamerasPerSiteLimitService(In(new CameraLimit())));
            site.List.AddRange(new[] { new StoredCamera(CameraId.NewId(), "Door", "127.0.0.11", 80, null, "ACCC8E000011", 0) });
            site.Composer = new CameraListComposer(null, new NetworkCredentialsService(users, passwords), null);
            site.Cameras = new CameraService(site.List, site.Composer, Enumerable.Empty<ICameraSettingHandler>(), session, site.Changes);
            var errors = new CameraErrorService(null);
            site.Status = new ConfigurationStatusService(errors, site.Cameras, site.Changes);
            var validator = new ValidatorService(Enumerable.Empty<IConfigurationValidatorPlugin>(), site.Cameras, errors, site.Status,
                                                 new ValidationRequestedMediator(site.Status), null);
            var recorders = new NonCameraDeviceSettingService(In(new NonCameraDeviceList()), site.Changes, session);
            site.Configuration = new ConfigurationService(site.Status, errors, new ConfigurationLocker<string>(), site.Cameras, site.Changes, site.Changes,
                                                          null, null, validator, site.Changes, site.Changes, recorders, null, null);
            return site;
        }

        [Fact]
        public void CameraName_RenameInTheList_StoresTheNewNameAndRejectsAnEmptyOne()
        {
            var site = LoggedInSite();
            var renamer = new CameraRenamer(site.Changes, site.Changes, site.List, site.Composer, new LocalSite());
            var name = new CameraNameViewModel(site.Camera, renamer, site.Cameras, new Disposer(site.Changes));

            name.Name = " Entrance ";
            Assert.Equal("Entrance", site.List.Cameras.Single().Name);
            Assert.Equal("Entrance", site.Camera.Name);
            Assert.Equal("Entrance", name.Name);

            name.Name = "  ";
            Assert.Equal("Entrance", site.List.Cameras.Single().Name);
            Assert.Equal("Entrance", name.Name);
        }

        [Fact]
        public async Task CameraStatus_ConfigurationCannotReachTheDevice_ShowsNoContact()
        {
            SimulatedDevices.Reset();
            var site = LoggedInSite();
            var camera = site.Camera;
            var status = new StatusViewModel(new StatusViewModelParameters(camera.Id, null), site.Status, id => null, null, site.Cameras,
                                             new Disposer(site.Changes));

            var unreachable = new CameraOperation(c => new ParamClient().SetParametersAsync(new VapixDevice("127.0.0.50", 80, c.Credentials), UserGroup.Admin,
                new NameValueCollection { { "Image.I0.Appearance.Rotation", "180" } }, CancellationToken.None));
            Assert.False(await site.Configuration.ConfigureCameraAsync(camera, _ => { }, unreachable));

            Assert.Equal(ConfigurationStatus.NoContact, status.Status);
            Assert.False(string.IsNullOrEmpty(status.CameraStatusText));
            Assert.False(status.RepairConfigurationErrorCommand.CanExecute(null));
        }

        [Fact]
        public void TooManyRecordings_UserSwitchesOnBothRecordings_WarnsWithTheDeviceCountsButNotOnARevert()
        {
            var site = LoggedInSite();
            var mediator = new Common.Mediating.Private.Mediator();
            var warner = new Warner();
            var monitor = new TooManyActiveRecordingMonitor(mediator, site.Changes, site.Cameras, warner);
            monitor.Start();
            var id = site.Camera.Id;

            mediator.NotifyNewData(new CameraRecordSettingChanged(id, RecordingInfoType.Continuous, true));
            mediator.NotifyNewData(new CameraRecordSettingChanged(id, RecordingInfoType.Motion, true));
            // The device refused: the toggle goes back without the user, so no warning.
            mediator.NotifyNewData(new CameraRecordSettingChanged(id, RecordingInfoType.Continuous, true, false));
            mediator.NotifyNewData(new CameraRecordSettingChanged(id, RecordingInfoType.Motion, false));

            Assert.Equal(new[] { (1u, 1u), (2u, 2u) }, warner.Calls);
            monitor.Dispose();
        }

        private class Warner : IConcurrentRecordingsWarner
        {
            public readonly List<(uint, uint)> Calls = new List<(uint, uint)>();

            public Task WarnOnTooManyConcurrentRecordingsAsync(CameraId cameraId, uint activeRecordingsDevice, uint activeRecordingsCamera)
            {
                Calls.Add((activeRecordingsDevice, activeRecordingsCamera));
                return Task.CompletedTask;
            }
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
