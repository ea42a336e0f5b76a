using System;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix;
using Axis.Vapix.DateAndTime;
using Axis.Vapix.Maintenance;
using Axis.Vapix.Ntp;
using Axis.Vapix.Param;
using Axis.Vapix.Simulation;
using Axis.Vapix.Users;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.Private;
using CameraCompanion.Cameras.Rotation.Private;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Credentials;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.DeviceConnection.Private;
using CameraCompanion.Devices.IOPorts.Private;
using CameraCompanion.Devices.Private;
using CameraCompanion.Devices.TimeSettings.Private.Ntp.Wrappers;
using CameraCompanion.Devices.Maintenance;
using CameraCompanion.SecurityMode;
using CameraCompanion.Settings;
using CameraCompanion.Settings.Models;
using CameraCompanion.Sites;
using Common.Settings;
using CameraCompanion.Sites.Private;
using CameraCompanion.Wrappers.Vapix.DateAndTime.Private;
using CameraCompanion.Wrappers.Vapix.Param;
using CameraCompanion.Wrappers.Vapix.Users.Private;
using Xunit;

namespace ObbeVia.Tests
{
    public class DevicesTests
    {
        private const string Serial = "ACCC8E000011";
        private const string Address = "127.0.0.11";

        // The program's settings of these kinds (Settings/ApplicationSettings.cs) are not built yet; same bases and defaults.
        /// <summary>Keeps setting values in memory (the program's SettingsService is internal to Common).</summary>
        private class Store : ISettingsService
        {
            private readonly System.Collections.Generic.Dictionary<object, object> values = new System.Collections.Generic.Dictionary<object, object>();

            public T ReadSetting<T>(IReadSetting<T> setting, T defaultValue) => values.TryGetValue(setting, out var v) ? (T)v : defaultValue;

            public void WriteSetting<T>(IReadSetting<T> setting, T value) => values[setting] = value;
        }

        private static T With<T>(T setting) where T : ISetting
        {
            setting.SetSettingsService(new Store());
            return setting;
        }

        private class CameraListSetting : ApplicationSiteSetting<SerializableList<CameraSerializable>>, ICameraListSetting
        {
            public CameraListSetting() : base(new SerializableList<CameraSerializable>()) { }
        }

        private class UseHttp : ApplicationSetting<bool>, IUseHttpSetting
        {
            public UseHttp() : base(false) { }
        }

        private class Limit : ApplicationReadOnlySetting<int>, CameraCompanion.Sites.ICameraLimitSetting
        {
            public Limit() : base(16) { }
        }

        private static readonly SecurityModeInfo HttpAndHttps = new SecurityModeInfo(80, 443, SecurityModePolicies.Http | SecurityModePolicies.Https);

        /// <summary>The program's conversion chain from a device to the simulated device at its known address.</summary>
        private static ToVapixDeviceConverter Converter()
        {
            var cache = new DeviceConnectionInfoCache();
            cache.AddOrUpdate(new DeviceConnectionInfo(Serial, Address, HttpAndHttps));
            var provider = new Lazy<IConnectionInfoProvider>(() => new ConnectionInfoProvider(cache, new DeviceConnectionInfoConverter(null, null, null)));
            return new ToVapixDeviceConverter(provider, null, With(new UseHttp()));
        }

        private static StoredCamera Stored(string name, string serial, uint source = 0)
            => new StoredCamera(CameraId.NewId(), name, Address, 443, null, serial, source);

        [Fact]
        public void CameraList_AddRenameReorderRemove_IsStoredInTheSettingAndReadBack()
        {
            var setting = With(new CameraListSetting());
            var list = new CameraListSettingService(setting, new CamerasPerSiteLimitService(With(new Limit())));

            list.AddRange(new[] { Stored("Door", Serial), Stored("Yard", "ACCC8E000012") });
            var door = list.Cameras.First();
            list.RenameCamera(door, "Front door");
            list.ReorderCameras(list.Cameras.Reverse().ToList());
            Assert.True(list.RemoveCamera(list.Cameras.Single(c => c.SerialNumber == "ACCC8E000012").Id));

            var readBack = new CameraListSettingService(setting, new CamerasPerSiteLimitService(With(new Limit())));
            var only = Assert.Single(readBack.Cameras);
            Assert.Equal("Front door", only.Name);
            Assert.Equal(door.Id, only.Id);
            Assert.True(readBack.TryGetCamera(Serial, out _));
            Assert.False(list.RemoveCamera(CameraId.NewId()));
        }

        [Fact]
        public async Task LogIn_WrongThenRightCredentials_FindsTheRightOnes()
        {
            var verifier = new CredentialsVerifier(new ParamClientWrapper(new ParamClient(), Converter()), Converter());
            var wrong = new NetworkCredential("root", "wrong");
            var right = new NetworkCredential("root", "pass");

            await Assert.ThrowsAsync<InvalidCredentialsException>(() => verifier.GetCorrectAdminCredentialsAsync(Address, HttpAndHttps, new[] { wrong }, CancellationToken.None));
            var found = await verifier.GetCorrectAdminCredentialsAsync(Address, HttpAndHttps, new[] { wrong, right }, CancellationToken.None);

            Assert.Equal("pass", found.Password);
            Assert.True(await verifier.IsCredentialsValidAsync(new Device(Serial, right), CancellationToken.None));
            Assert.False(await verifier.IsCredentialsValidAsync(new Device(Serial, wrong), CancellationToken.None));
        }

        [Fact]
        public async Task RestartRestoreAndFactoryDefault_ReachTheDevice_AndRestoreAndFactoryDefaultDropItsAccounts()
        {
            SimulatedDevices.Reset();
            var device = new Device(Serial, new NetworkCredential("root", "pass"));
            var maintenance = new MaintenanceClientWrapper(new MaintenanceClient(), Converter());
            var simulated = SimulatedDevices.TryFindBySerialNumber(Serial);

            await maintenance.RestartAsync(device, CancellationToken.None);
            simulated.SetParameter("Image.I0.Appearance.Rotation", "180");
            await maintenance.RestoreSettingsAsync(device, CancellationToken.None);
            Assert.Equal("0", simulated.GetParameter("Image.I0.Appearance.Rotation"));
            Assert.Equal(2, simulated.RestartCount);
            await Assert.ThrowsAsync<UserSetupRequiredException>(() => maintenance.RestartAsync(device, CancellationToken.None));

            simulated.Users.Add(new SimulatedUser { Name = "root", Password = "pass" });
            await maintenance.SetFactoryDefaultSettingsAsync(device, CancellationToken.None);
            await Assert.ThrowsAsync<UserSetupRequiredException>(() => maintenance.RestartAsync(device, CancellationToken.None));
            SimulatedDevices.Reset();
        }

        [Fact]
        public async Task DeviceOperations_OnAnUnknownAddress_AreNoContact()
        {
            var cache = new DeviceConnectionInfoCache();
            cache.AddOrUpdate(new DeviceConnectionInfo("ACCC8E0000FF", "127.0.0.99", HttpAndHttps));
            var converter = new ToVapixDeviceConverter(new Lazy<IConnectionInfoProvider>(() => new ConnectionInfoProvider(cache, new DeviceConnectionInfoConverter(null, null, null))), null, With(new UseHttp()));
            var maintenance = new MaintenanceClientWrapper(new MaintenanceClient(), converter);

            await Assert.ThrowsAsync<NoContactException>(() => maintenance.RestartAsync(new Device("ACCC8E0000FF", new NetworkCredential("root", "pass")), CancellationToken.None));
        }

        [Fact]
        public async Task TimeSettings_ClockAndNtpServer_AreSetOnTheDeviceAndReadBack()
        {
            SimulatedDevices.Reset();
            var device = new Device(Serial, new NetworkCredential("root", "pass"));
            var clock = new DateClientWrapper(Converter(), new DateClient());
            var ntp = new NtpClientWrapper(new NtpClient(), Converter());
            var wanted = DateTime.UtcNow.AddHours(-3);

            await clock.SetDateAndTimeAsync(device, wanted, CancellationToken.None);
            await ntp.SetNtpClientConfigurationAsync(device, true, NtpServersSource.Static, new[] { "127.0.0.1" }, CancellationToken.None);

            Assert.InRange((await clock.GetDateAndTimeAsync(device, CancellationToken.None) - wanted).TotalSeconds, 0, 5);
            var info = await ntp.GetNtpInfoAsync(device, CancellationToken.None);
            Assert.True(info.Enabled);
            Assert.Equal("127.0.0.1", Assert.Single(info.StaticServers));
            SimulatedDevices.Reset();
        }

        [Fact]
        public async Task IOPorts_AreReadFromTheDevice_AndAPulseTimeWrittenIsReadBack()
        {
            SimulatedDevices.Reset();
            var device = new Device(Serial, new NetworkCredential("root", "pass"));
            var param = new ParamClientWrapper(new ParamClient(), Converter());
            var parser = new IOPortParamParser(new PulseTimeValueParser());

            var ports = parser.ParseValue(await param.GetParametersAsync(device, parser.RequestParameters, CancellationToken.None));
            Assert.Equal(new[] { true, false }, ports.Select(p => p.IsInput));
            Assert.Equal(7u, ports[1].PulseTimeInSeconds);

            var output = Axis.Vapix.Parameters.IOPort.I(ports[1].PortIndex - 1).Output.PulseTime;
            await param.SetParametersAsync(device, new System.Collections.Specialized.NameValueCollection { { output, "2000" } }, CancellationToken.None);
            ports = parser.ParseValue(await param.GetParametersAsync(device, parser.RequestParameters, CancellationToken.None));
            Assert.Equal(2u, ports[1].PulseTimeInSeconds);
            Assert.Equal("Door lock", ports[1].Usage);
            SimulatedDevices.Reset();
        }

        [Fact]
        public async Task Rotation_TurnsToTheNextOfferedRotation_AndWrapsAround()
        {
            SimulatedDevices.Reset();
            var camera = new Camera(CameraId.NewId(), "Door", Serial, new NetworkCredential("root", "pass"), 0);
            var rotation = new RotationService(new ParamClientWrapper(new ParamClient(), Converter()));
            var simulated = SimulatedDevices.TryFindBySerialNumber(Serial);

            await rotation.RotateAsync(camera, RotationDirection.Counterclockwise);
            Assert.Equal("180", simulated.GetParameter("Image.I0.Appearance.Rotation"));
            await rotation.RotateAsync(camera, RotationDirection.Clockwise);
            Assert.Equal("0", simulated.GetParameter("Image.I0.Appearance.Rotation"));
            SimulatedDevices.Reset();
        }

        [Fact]
        public async Task RootAccount_OnACameraWithoutAccounts_IsCreatedWithTheGivenPassword()
        {
            SimulatedDevices.Reset();
            var simulated = SimulatedDevices.TryFindBySerialNumber(Serial);
            simulated.Users.Clear();

            await new UsersClientWrapper(new UsersClient(), Converter()).AddDefaultRootUserAsync(Address, HttpAndHttps, new NetworkCredential("root", "chosen"), CancellationToken.None);

            Assert.Equal("root:chosen", string.Join(",", simulated.Users.Select(u => $"{u.Name}:{u.Password}")));
            SimulatedDevices.Reset();
        }

        [Fact]
        public async Task SerialLocker_TheSameSerialTwiceInOtherLetterCase_IsLockedOnce_AndReleased()
        {
            var locker = new DeviceSerialLocker();

            var both = locker.LockAsync(new[] { "accc8e000011", "ACCC8E000011" });
            Assert.Same(both, await Task.WhenAny(both, Task.Delay(TimeSpan.FromSeconds(5))));
            (await both).Dispose();

            var again = locker.LockAsync(Serial);
            Assert.Same(again, await Task.WhenAny(again, Task.Delay(TimeSpan.FromSeconds(5))));
        }
    }
}
