using System.Threading.Tasks;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.DeviceConnection.Private;
using CameraCompanion.SecurityMode;
using Xunit;

namespace ObbeVia.Tests
{
    public class DeviceConnectionInfoCacheTests
    {
        private const string Serial = "ACCC8E000011";

        [Fact]
        public async Task A_device_being_logged_in_is_reached_once_its_connection_is_known_and_can_be_reset_to_http()
        {
            var cache = new DeviceConnectionInfoCache();
            cache.Initialize(new[] { new LogInDevice(Serial, LogInApi.CameraParametersCgi) });
            var pending = cache.GetAsync(Serial);
            Assert.False(pending.IsCompleted);

            cache.AddOrUpdate(new DeviceConnectionInfo(Serial, "127.0.0.11", new SecurityModeInfo(80, 443, SecurityModePolicies.Http | SecurityModePolicies.Https)));
            Assert.Equal("127.0.0.11", (await pending).Address);
            Assert.Equal(443, (await cache.GetAsync(Serial)).Port);

            await cache.ResetConnectionInfoToHttpAsync(Serial);
            var reset = await cache.GetAsync(Serial);
            Assert.Equal(80, reset.Port);
            Assert.Equal(443u, reset.SecurityModeInfo.HttpsPort);
        }

        [Fact]
        public async Task Logging_in_again_releases_waiters_of_the_previous_log_in_as_no_contact()
        {
            var cache = new DeviceConnectionInfoCache();
            cache.Initialize(new[] { new LogInDevice(Serial, LogInApi.CameraParametersCgi) });
            var pending = cache.GetAsync(Serial);

            cache.Initialize(new LogInDevice[0]);

            var released = await pending;
            Assert.Equal(Serial, released.SerialNumber);
            Assert.Null(await cache.TryGetDeviceUsingHostAsync("127.0.0.11"));
        }
    }
}
