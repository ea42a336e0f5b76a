using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix.Nvr.Info;
using Axis.Vapix.Nvr.Storage;
using Axis.Vapix.Recordings;
using Axis.Vapix.Simulation;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.DeviceConnection.Private;
using CameraCompanion.Devices.Storage.NetworkStorage;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private.SystemOperations;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage.Installation.Gateway;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage.Installation.Gateway.Private;
using CameraCompanion.SecurityMode.Private;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.UserOperations.Private;
using CameraCompanion.Wrappers.Vapix.Nvr.Users.Private;
using Common.Net;
using CameraCompanion.SecurityMode;
using CameraCompanion.Settings;
using CameraCompanion.Wrappers.Vapix.Nvr.Info.Private;
using CameraCompanion.Wrappers.Vapix.Nvr.Storage.Private;
using Common.Settings;
using Xunit;

namespace ObbeVia.Tests
{
    /// <summary>Recorder (NVR) storage jobs of the companion recorder on the simulated recorder.</summary>
    public class StorageNvrTests
    {
        private const string Serial = "ACCC8E000099";
        private const string Camera = "ACCC8E000011";
        private static readonly Device Recorder = new Device(Serial, new NetworkCredential("root", "pass"));

        private class Store : ISettingsService
        {
            private readonly System.Collections.Generic.Dictionary<object, object> values = new System.Collections.Generic.Dictionary<object, object>();

            public T ReadSetting<T>(IReadSetting<T> setting, T defaultValue) => values.TryGetValue(setting, out var v) ? (T)v : defaultValue;

            public void WriteSetting<T>(IReadSetting<T> setting, T value) => values[setting] = value;
        }

        private class UseHttp : ApplicationSetting<bool>, IUseHttpSetting
        {
            public UseHttp() : base(false) { }
        }

        private static ToVapixDeviceConverter Converter()
        {
            var cache = new DeviceConnectionInfoCache();
            cache.AddOrUpdate(new DeviceConnectionInfo(Serial, "127.0.0.19", new SecurityModeInfo(80, 443, SecurityModePolicies.Http | SecurityModePolicies.Https)));
            var provider = new Lazy<IConnectionInfoProvider>(() => new ConnectionInfoProvider(cache, new DeviceConnectionInfoConverter(null, null, null)));
            var useHttp = new UseHttp();
            useHttp.SetSettingsService(new Store());
            return new ToVapixDeviceConverter(provider, null, useHttp);
        }

        [Fact]
        public async Task ShareMadeOnTheRecorder_IsKnownAsTheCompanionRecorderShareOfItsCamera()
        {
            SimulatedDevices.Reset();
            var storage = new NvrStorageClientWrapper(new StorageClient(), Converter());
            Assert.True(await storage.CreateStorageDeviceAsync(Recorder, Camera, CancellationToken.None));
            var share = await storage.AddShareAsync(Recorder, new NvrNetworkShareParameters(Camera, 1000, "cam", null, "secret"), CancellationToken.None);

            var identifier = new NvrIdentifier();
            Assert.True(identifier.IsCompanionRecorderSharePath(share.SharePath, Camera));
            Assert.False(identifier.IsCompanionRecorderSharePath(share.SharePath, "ACCC8E000012"));
            Assert.True(identifier.IsCompanionRecorderShare(new NetworkShareInfo("cam", "127.0.0.19", Camera, Camera, "secret")));
            Assert.False(identifier.IsCompanionRecorderShare(new NetworkShareInfo("nas", "127.0.0.50", "recordings", "user", "secret")));
        }

        [Fact]
        public async Task RecorderCredentials_AreCheckedAgainstTheRecorder()
        {
            SimulatedDevices.Reset();
            var converter = Converter();
            var client = new CameraCompanion.Devices.Nvr.Authentication.Private.NvrAuthenticationClient(new RecordingClient(), new NvrInfoClientWrapper(new InfoClient(), converter, null), converter);
            var credentials = new NvrCredentialsService(client, new DeviceConnectionInfoCache(), new SecurityModeService(null, null, null), null);

            Assert.True(await credentials.IsAuthenticationValidAsync("127.0.0.19", 80, new NetworkCredential("root", "pass"), CancellationToken.None));
            Assert.False(await credentials.IsAuthenticationValidAsync("127.0.0.19", 80, new NetworkCredential("root", "wrong"), CancellationToken.None));
        }

        [Fact]
        public async Task CamerasAddedToTheRecorderGateway_AreListedByIt()
        {
            var cache = new DeviceConnectionInfoCache();
            var modes = new SecurityModeInfo(80, 443, SecurityModePolicies.Http);
            cache.AddOrUpdate(new DeviceConnectionInfo(Camera, "127.0.0.11", modes));
            var service = new NvrGatewayConfigurationService(cache, new HttpClientWrapper(), new TrustedDeviceCertificateCache());
            SimulatedDevices.Reset();
            SimulatedHttpResponder.EnsureStarted();
            cache.AddOrUpdate(new DeviceConnectionInfo(Serial, "127.0.0.19", modes));
            Assert.Equal(GatewayConfigurationResult.Success, await service.AddDevicesAsync(Recorder, new[] { Camera }, CancellationToken.None));

            Assert.True((await service.GetConfiguredDevicesAsync(Recorder, CancellationToken.None)).TryGetResponse(out var listed));
            Assert.Equal("127.0.0.11", listed.Single(d => d.Serial == Camera).Address);

            // A gateway that does not answer fails the add and the listing.
            cache.AddOrUpdate(new DeviceConnectionInfo(Serial, "127.0.0.1:1", modes));
            Assert.Equal(GatewayConfigurationResult.Failed, await service.AddDevicesAsync(Recorder, new[] { Camera }, CancellationToken.None));
            Assert.False((await service.GetConfiguredDevicesAsync(Recorder, CancellationToken.None)).TryGetResponse(out _));
        }

        [Fact]
        public async Task RecorderUsers_GetTheAdminUserAndTheNewPassword_AndARepeatUpdatesThem()
        {
            SimulatedDevices.Reset();
            var users = new NvrUserClientWrapper(new Axis.Vapix.Nvr.Users.UserClient(), Converter());
            var adminName = new NvrAdminUserSetting();
            adminName.SetSettingsService(new Store());
            var installation = new NvrUserInstallation(users, adminName, null);

            await installation.InstallAdminAndUpdateRootUserAsync(new[] { Recorder }, "Site-Pass1");
            // The recorder's users are its accounts: root now logs in with the new password.
            var root = new Device(Recorder.SerialNumber, new NetworkCredential("root", "Site-Pass1"));
            await installation.InstallAdminAndUpdateRootUserAsync(root, CancellationToken.None, "Site-Pass2");

            var listed = await users.ListUsersAsync(new Device(Recorder.SerialNumber, new NetworkCredential("admin", "Site-Pass2")), CancellationToken.None);
            Assert.Equal(1, listed.Count(u => u == "admin"));
            Assert.Equal(1, listed.Count(u => u == "root"));
        }
    }
}
