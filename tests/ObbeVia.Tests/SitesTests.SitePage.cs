using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.Private;
using CameraCompanion.Devices.CollectionChanges.Private;
using CameraCompanion.Devices.DeviceConnection.Private;
using CameraCompanion.Devices.Nvr.Private;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Private;
using CameraCompanion.NonCameraDevices.Private;
using CameraCompanion.Settings;
using CameraCompanion.Sites.Access;
using CameraCompanion.Sites.Access.Password;
using CameraCompanion.Sites.Access.Password.Private;
using CameraCompanion.Sites.Access.User;
using CameraCompanion.Sites.Access.User.Private.CameraUsers.Private;
using CameraCompanion.Sites.Private;
using Common.Mediating.Private;
using Common.Settings;
using Xunit;

namespace ObbeVia.Tests
{
    /// <summary>The site configuration page: the password service its access control follows (the view model itself returns WPF Visibility values, which do not load here).</summary>
    public class SitesSitePageTests
    {
        private readonly Dictionary<object, object> stored = new Dictionary<object, object>();

        [Fact]
        public async Task SitePasswordChange_OnASiteWithoutDevices_TellsTheAccessControlWhenThePasswordIsRemoved()
        {
            // A site without devices: changing its password changes only the site password.
            var passwords = new PasswordService(In(new SitePassword()), new StringProtector());
            var users = new CurrentUserService(In(new CameraAdminUserName()), In(new CameraOperatorUserName()), In(new CameraViewerUserName()));
            var session = new SiteSession(passwords, users, new Mediator());
            session.StartSession(UserAccessLevel.Administrator, "secret", false);
            var changes = new DeviceCollectionChangeMediator();
            var credentials = new NetworkCredentialsService(users, passwords);
            var cameras = new CameraService(new CameraListSettingService(In(new CameraList()), new CamerasPerSiteLimitService(In(new CameraLimit()))),
                new CameraListComposer(null, credentials, null), Enumerable.Empty<ICameraSettingHandler>(), session, changes);
            var connections = new DeviceConnectionInfoCache();
            var nvrs = new NvrService(new NonCameraDeviceSettingService(In(new NonCameraDeviceList()), changes, session),
                new DeviceFactory(connections, credentials, null, (s, c) => new Device(s, c)), session, connections);
            var passwordChanges = new ChangePasswordService(cameras, nvrs, passwords, null, null, null, null);
            var removed = new List<bool>();
            passwordChanges.PasswordChanged += (s, e) => removed.Add(e.IsPasswordRemoved);

            await passwordChanges.ChangePasswordAsync("other");
            Assert.True(passwordChanges.IsPasswordProtected);
            Assert.Equal("other", passwords.Password);

            // The default password counts as no password: the page turns protection off on this event.
            await passwordChanges.ChangePasswordAsync(DefaultCredentials.DefaultAxisPassword);
            Assert.False(passwordChanges.IsPasswordProtected);
            Assert.Equal(new[] { false, true }, removed);
        }

        private T In<T>(T setting) where T : ISetting
        {
            setting.SetSettingsService(new Store(stored));
            return setting;
        }

        private class Store : ISettingsService
        {
            private readonly Dictionary<object, object> values;
            public Store(Dictionary<object, object> values) { this.values = values; }
            public T ReadSetting<T>(IReadSetting<T> setting, T defaultValue) => values.TryGetValue(setting, out var v) ? (T)v : defaultValue;
            public void WriteSetting<T>(IReadSetting<T> setting, T value) => values[setting] = value;
        }
    }
}
