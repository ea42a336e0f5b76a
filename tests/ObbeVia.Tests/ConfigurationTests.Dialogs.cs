using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.Private;
using CameraCompanion.Configuration;
using CameraCompanion.Configuration.Operations.RemoveCameras;
using CameraCompanion.Configuration.Private.Cameras.Private.RemoveCameras;
using CameraCompanion.Devices.CollectionChanges.Private;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Media.StreamProfiles.Resolutions;
using CameraCompanion.Recordings.ActionRules;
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
    public class ConfigurationDialogsTests
    {
        /// <summary>The program's camera service on a logged-in site holding one camera of the simulated devices.</summary>
        private static CameraService Site()
        {
            var store = new Store();
            T In<T>(T setting) where T : Common.Settings.ISetting { setting.SetSettingsService(store); return setting; }
            var changes = new DeviceCollectionChangeMediator();
            var passwords = new PasswordService(In(new SitePassword()), new StringProtector());
            var users = new CurrentUserService(In(new CameraAdminUserName()), In(new CameraOperatorUserName()), In(new CameraViewerUserName()));
            var session = new SiteSession(passwords, users, new Common.Mediating.Private.Mediator());
            session.StartSession(UserAccessLevel.Administrator, "pass", false);
            var list = new CameraListSettingService(In(new CameraList()), new CamerasPerSiteLimitService(In(new CameraLimit())));
            var cameras = new CameraService(list, new CameraListComposer(null, new NetworkCredentialsService(users, passwords), null),
                                            Enumerable.Empty<ICameraSettingHandler>(), session, changes);
            cameras.AddRange(new[] { new StoredCamera(CameraId.NewId(), "Door", "127.0.0.11", 80, null, "ACCC8E000011", 0) });
            return cameras;
        }

        // As the remove dialog gives them when recordings are kept: the camera's own credentials.
        private static RemoveCameraOptions KeepRecordings(CameraService cameras) => new RemoveCameraOptions(false, false, cameras.Cameras.Single().Credentials);

        [Fact]
        public async Task RemoveCamera_TakesTheCameraOffTheSite()
        {
            var cameras = Site();
            var service = new RemoveCameraService(new LocalSite(), null, null, new IRemoveCameraOperation[] { new CameraRemover(cameras) });

            Assert.True(await service.RemoveCameraAsync(cameras.Cameras.Single(), KeepRecordings(cameras), CancellationToken.None));
            Assert.Empty(cameras.Cameras);
        }

        [Fact]
        public async Task RemoveCamera_FailingStep_LaterStepsStillRunInOrderAndTheResultIsFalse()
        {
            var cameras = Site();
            var ran = new List<OperationOrder>();
            var service = new RemoveCameraService(new LocalSite(), null, null, new IRemoveCameraOperation[]
            {
                new CameraRemover(cameras),
                new Step(OperationOrder.RemoveStreamProfiles, ran, () => true),
                new Step(OperationOrder.StopRecordings, ran, () => throw new InvalidOperationException("camera out of reach")),
            });

            Assert.False(await service.RemoveCameraAsync(cameras.Cameras.Single(), KeepRecordings(cameras), CancellationToken.None));
            Assert.Equal(new[] { OperationOrder.StopRecordings, OperationOrder.RemoveStreamProfiles }, ran.ToArray());
            Assert.Empty(cameras.Cameras);
        }

        [Fact]
        public void RemoveCamera_RecordingStoppedForRemoval_KeepsItsPreAndPostBuffer()
        {
            var profile = new StreamProfile("ACC_High", "", "Motion recording", 15, new Resolution(1280, 720), "h264", null);
            var motion = new CameraRecordConfiguration("ACCC8E000011", RecordingType.VideoMotion, profile, "SD_DISK", true, null, null,
                                                       preBuffer: 3, postBuffer: 5);

            var disabled = CameraCompanion.Configuration.ConfigurationTasks.Private.Convert.ToDisabledConfiguration(motion);

            Assert.False(disabled.IsEnabled);
            Assert.Equal(3, disabled.PreBuffer);
            Assert.Equal(5, disabled.PostBuffer);
        }

        private class Step : IRemoveCameraOperation
        {
            private readonly List<OperationOrder> ran;
            private readonly Func<bool> run;
            public Step(OperationOrder order, List<OperationOrder> ran, Func<bool> run) { OperationOrder = order; this.ran = ran; this.run = run; }
            public OperationOrder OperationOrder { get; }
            public Task<bool> ShouldExecuteAsync(Camera camera, RemoveCameraOptions options) => Task.FromResult(true);
            public Task<bool> ExecuteAsync(Camera camera, RemoveCameraOptions options, CancellationToken ct) { ran.Add(OperationOrder); return Task.FromResult(run()); }
        }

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
