using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix.ApiDiscovery;
using Axis.Vapix.BasicDeviceInformation;
using Axis.Vapix.Disks;
using Axis.Vapix.Nvr.Event;
using Axis.Vapix.Nvr.ExternalDevice;
using Axis.Vapix.Nvr.Info;
using Axis.Vapix.Param;
using Axis.Vapix.Simulation;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Api.Private;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.DeviceConnection.Private;
using CameraCompanion.Devices.Storage.Disks.Private;
using CameraCompanion.SecurityMode;
using CameraCompanion.Settings;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Events.Private;
using CameraCompanion.Wrappers.Vapix.BasicDeviceInformation.Private;
using CameraCompanion.Wrappers.Vapix.Disks.Private;
using CameraCompanion.Wrappers.Vapix.Nvr.Event.Private;
using CameraCompanion.Wrappers.Vapix.Param;
using Common.Settings;
using Xunit;

namespace ObbeVia.Tests
{
    /// <summary>Disk health of the simulated recorder (127.0.0.19) as the recorder configuration sheet reads it.</summary>
    public class StorageDiskHealthTests
    {
        internal static readonly Device Recorder = new Device("ACCC8E000099", new NetworkCredential("root", "pass"));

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

        /// <summary>The program's device converter reaching the recorder and camera 127.0.0.11.</summary>
        internal static ToVapixDeviceConverter Converter()
        {
            var cache = new DeviceConnectionInfoCache();
            cache.AddOrUpdate(new DeviceConnectionInfo(Recorder.SerialNumber, "127.0.0.19", new SecurityModeInfo(80, 443, SecurityModePolicies.Http)));
            cache.AddOrUpdate(new DeviceConnectionInfo(StorageNvrEventTests.Camera.SerialNumber, "127.0.0.11", new SecurityModeInfo(80, 443, SecurityModePolicies.Http)));
            var useHttp = new UseHttp();
            useHttp.SetSettingsService(new Store());
            return new ToVapixDeviceConverter(new Lazy<IConnectionInfoProvider>(() => new ConnectionInfoProvider(cache, new DeviceConnectionInfoConverter(null, null, null))), null, useHttp);
        }

        private static DiskHealthService Service() => new DiskHealthService(new DiskClientWrapper(new DiskClient(), null, Converter(), null, null, null, null));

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
            SimulatedDisks.Find(SimulatedDevices.TryFind("127.0.0.19"), "HDD_DISK").Status = DiskStatus.Failed;
            Assert.False((await Service().GetNvrDiskHealthAsync(Recorder, CancellationToken.None)).DiskStatus);
        }
    }

    /// <summary>Forwarding a camera's events on the simulated recorder (without the recording-group API: the older events request).</summary>
    public class StorageNvrEventTests
    {
        internal static readonly Device Camera = new Device("ACCC8E000011", new NetworkCredential("root", "pass"));

        private static NvrEventConfigurationService Service()
        {
            var converter = StorageDiskHealthTests.Converter();
            var apis = new ApiService(new ApiDescriptionsRetriever(new ApiDiscoveryClient(), new ParamClientWrapper(new ParamClient(), converter), new InfoClient(),
                new BasicDeviceInformationClientWrapper(new BasicDeviceInformationClient(), converter)), converter);
            return new NvrEventConfigurationService(new NvrEventsEnabledClientWrapper(new EventsEnabledClient(), converter), new ExternalDeviceClientV2(), apis, converter);
        }

        [Fact]
        public async Task CameraEvents_AreEnabledAndDisabledOnTheRecorder()
        {
            SimulatedDevices.Reset();
            var service = Service();
            var recorder = SimulatedDevices.TryFind("127.0.0.19");
            Assert.True(await service.EnableEventsAsync(StorageDiskHealthTests.Recorder, Camera.SerialNumber, CancellationToken.None));
            Assert.Equal("yes", recorder.GetParameter($"Events.{Camera.SerialNumber}.Enabled"));
            Assert.True(await service.DisableEventsAsync(StorageDiskHealthTests.Recorder, Camera.SerialNumber, CancellationToken.None));
            Assert.Equal("no", recorder.GetParameter($"Events.{Camera.SerialNumber}.Enabled"));
        }

        [Fact]
        public async Task EventsOnADeviceThatIsNoRecorder_AreRefused()
        {
            SimulatedDevices.Reset();
            Assert.False(await Service().EnableEventsAsync(Camera, "ACCC8E000012", CancellationToken.None));
        }
    }
}
