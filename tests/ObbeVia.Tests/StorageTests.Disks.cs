using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix.Disks;
using Axis.Vapix.Simulation;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.DeviceConnection.Private;
using CameraCompanion.Devices.Storage.Disks.Private;
using CameraCompanion.SecurityMode;
using CameraCompanion.Settings;
using CameraCompanion.Wrappers.Vapix.Disks.Private;
using Common.Settings;
using Xunit;

namespace ObbeVia.Tests
{
    /// <summary>Disk health of the simulated recorder (127.0.0.19) as the recorder configuration sheet reads it.</summary>
    public class StorageDiskHealthTests
    {
        private static readonly Device Recorder = new Device("ACCC8E000099", new NetworkCredential("root", "pass"));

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

        private static DiskHealthService Service()
        {
            var cache = new DeviceConnectionInfoCache();
            cache.AddOrUpdate(new DeviceConnectionInfo(Recorder.SerialNumber, "127.0.0.19", new SecurityModeInfo(80, 443, SecurityModePolicies.Http)));
            var useHttp = new UseHttp();
            useHttp.SetSettingsService(new Store());
            var converter = new ToVapixDeviceConverter(new Lazy<IConnectionInfoProvider>(() => new ConnectionInfoProvider(cache, new DeviceConnectionInfoConverter(null, null, null))), null, useHttp);
            return new DiskHealthService(new DiskClientWrapper(new DiskClient(), null, converter, null, null, null, null));
        }

        [Fact]
        public async Task RecorderDisk_IsReportedOkWithItsTemperature()
        {
            SimulatedDevices.Reset();
            var health = await Service().GetNvrDiskHealthAsync(Recorder, CancellationToken.None);
            Assert.True(health.DiskStatus);
            Assert.Equal(35, health.Temperature);
        }

        [Fact]
        public async Task FailedRecorderDisk_IsReportedNotOk()
        {
            SimulatedDevices.Reset();
            SimulatedDisks.Find(SimulatedDevices.TryFind("127.0.0.19"), "hdd1").Status = DiskStatus.Failed;
            Assert.False((await Service().GetNvrDiskHealthAsync(Recorder, CancellationToken.None)).DiskStatus);
        }
    }
}
