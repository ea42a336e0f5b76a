using System;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix.Nvr.Poe;
using Axis.Vapix.Nvr.Storage;
using Axis.Vapix.Nvr.Storage.Volume;
using Axis.Vapix.Recordings.Storage;
using Axis.Vapix.Simulation;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.DeviceConnection.Private;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage;
using CameraCompanion.SecurityMode;
using CameraCompanion.Settings;
using CameraCompanion.Wrappers.Vapix.Nvr.Poe.Private;
using CameraCompanion.Wrappers.Vapix.Nvr.Storage.Private;
using CameraCompanion.Wrappers.Vapix.Nvr.Storage.Volume.Private;
using Common.Settings;
using Xunit;

namespace ObbeVia.Tests
{
    /// <summary>Recorder jobs through the program's recorder client wrappers on the simulated recorder.</summary>
    public class RecorderConfigurationTests
    {
        private const string Serial = "ACCC8E000099";
        private const string Camera = "ACCC8E000011";
        private static readonly CancellationToken None = CancellationToken.None;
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
        public async Task RecorderStorage_ForACamera_CreatesDeviceShareVolumeAndQuota()
        {
            SimulatedDevices.Reset();
            var converter = Converter();
            var storage = new NvrStorageClientWrapper(new StorageClient(), converter);
            var volumes = new NvrStorageVolumeClientWrapper(new StorageVolumeClient(), converter);
            var limits = new NvrRecordingStorageClientWrapper(new RecordingStorageClient(), converter);

            Assert.True(await storage.CreateStorageDeviceAsync(Recorder, Camera, None));
            Assert.False(await storage.CreateStorageDeviceAsync(Recorder, Camera, None));
            var share = await storage.AddShareAsync(Recorder, new NvrNetworkShareParameters(Camera, 1000, "cam", null, "secret"), None);
            var volume = await volumes.CreateStorageVolumeAsync(Recorder, Camera, 30, None);
            Assert.True(await limits.SetRecordingStorageLimitAsync(Recorder, volume.StorageId, 2_000_000, None));

            Assert.Equal(@"\\127.0.0.19\" + Camera, share.SharePath);
            Assert.Equal(Camera, (await storage.ListStorageDevicesAsync(Recorder, None)).Single().MacAddress);
            Assert.Equal(Camera, (await volumes.ListStorageVolumesAsync(Recorder, None)).Single().MacAddress);
            Assert.Equal(2_000_000, (await limits.GetRecordingStorageLimitsAsync(Recorder, None, volume.StorageId)).Data.Single().Size);
            Assert.True(await storage.DeleteStorageDeviceAsync(Recorder, Camera, None));
        }

        [Fact]
        public async Task Poe_PortSwitchedOffAndOn_IsOneCycle_AndUnknownPortIsARecorderProtocolError()
        {
            SimulatedDevices.Reset();
            var poe = new NvrPoeClientWrapper(new PoeClient(), Converter());

            await poe.SetPortModeAsync(Recorder, 3, false, None);
            Assert.False((await poe.GetPortStatusListAsync(Recorder, None)).Single(p => p.PortNumber == 3).Enabled);
            await poe.SetPortModeAsync(Recorder, 3, true, None);

            Assert.All(await poe.GetPortStatusListAsync(Recorder, None), p => Assert.True(p.Enabled));
            await Assert.ThrowsAsync<CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Exceptions.NvrProtocolException>(() => poe.SetPortModeAsync(Recorder, 9, true, None));
        }

        [Fact]
        public async Task WrongRecorderPassword_IsNvrInvalidCredentials()
        {
            SimulatedDevices.Reset();
            var storage = new NvrStorageClientWrapper(new StorageClient(), Converter());
            var wrong = new Device(Serial, new NetworkCredential("root", "nope"));

            await Assert.ThrowsAsync<CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Exceptions.NvrInvalidCredentialsException>(() => storage.ListSharesAsync(wrong, None));
        }
    }
}
