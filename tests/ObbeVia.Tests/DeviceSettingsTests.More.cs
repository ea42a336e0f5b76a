using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix.Param;
using Axis.Vapix.Simulation;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.DeviceConnection.Private;
using CameraCompanion.Common.Delay;
using CameraCompanion.Devices.Nvr;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Ntp.Private;
using CameraCompanion.Wrappers.Vapix.Nvr.Ntp.Private;
using Axis.Vapix.Nvr.Ntp;
using CameraCompanion.Devices.TimeSettings.Private.Ntp;
using CameraCompanion.SecurityMode;
using CameraCompanion.Wrappers.Vapix.Param;
using Common.Settings;
using Xunit;

namespace ObbeVia.Tests
{
    /// <summary>The time settings dialog's NTP path over the site's cameras and recorder.</summary>
    public class DeviceSettingsMoreTests
    {
        private static readonly CancellationToken None = CancellationToken.None;
        private static readonly Device First = new Device("ACCC8E000011", new NetworkCredential("root", "pass"));
        private static readonly Device Second = new Device("ACCC8E000012", new NetworkCredential("root", "pass"));
        private static readonly Device Recorder = new Device("ACCC8E000099", new NetworkCredential("root", "pass"));
        private readonly CameraCompanion.Settings.NtpServer ntpServer = new CameraCompanion.Settings.NtpServer();
        private readonly DeviceConnectionInfoCache cache = new DeviceConnectionInfoCache();
        private readonly CameraDeviceNtpService cameraNtp;
        private readonly NvrNtpService recorderNtp;
        private readonly NtpConfigurationService service;

        public DeviceSettingsMoreTests()
        {
            SimulatedDevices.Reset();
            ntpServer.SetSettingsService(new Store());
            var modes = new SecurityModeInfo(80, 443, SecurityModePolicies.Http);
            cache.AddOrUpdate(new DeviceConnectionInfo(First.SerialNumber, "127.0.0.11", modes));
            cache.AddOrUpdate(new DeviceConnectionInfo(Second.SerialNumber, "127.0.0.12", modes));
            cache.AddOrUpdate(new DeviceConnectionInfo(Recorder.SerialNumber, "127.0.0.19", modes));
            var provider = new ConnectionInfoProvider(cache, new DeviceConnectionInfoConverter(null, null, null));
            var converter = new ToVapixDeviceConverter(new Lazy<IConnectionInfoProvider>(() => provider), null, new UseHttp());
            cameraNtp = new CameraDeviceNtpService(new ParamClientWrapper(new ParamClient(), converter), ntpServer);
            var cameras = new SiteCameras(First, Second);
            var recorders = new SiteRecorders();
            recorderNtp = new NvrNtpService(new NvrNtpClientWrapper(new NtpClient(), converter), ntpServer, new NoDelay());
            service = new NtpConfigurationService(
                new DeviceNtpConfigurationService(cameraNtp, null, null, cache, null, cameras),
                new NvrNtpConfigurationService(recorderNtp, recorders), cameras, recorders, cache);
        }

        [Fact]
        public async Task Ntp_SetCustomServerOnCamerasAndRecorder_IsReadBackAsOneCustomServer()
        {
            var result = await service.SetNtpServerAsync("10.0.0.5", None);

            Assert.True(result.Successful);
            Assert.Equal("10.0.0.5", (await recorderNtp.GetNtpConfigurationAsync(Recorder, None)).NtpAddress);
            var settings = await service.GetNtpSettingsAsync(None);
            Assert.True(settings.IsAllCamerasUsingSameCustomNtp);
            Assert.Equal("10.0.0.5", settings.CustomNtpAddress);
        }

        [Fact]
        public async Task Ntp_DefaultAndCustomMixed_OffersTheCustomAddressWithNothingChosen()
        {
            await cameraNtp.SetNtpServerAsync(First, ntpServer.Value, None);
            await cameraNtp.SetNtpServerAsync(Second, "10.0.0.7", None);

            var settings = await service.GetNtpSettingsAsync(None);

            Assert.False(settings.IsAllCamerasUsingDefaultNtp || settings.IsAllCamerasUsingCustomNtp);
            Assert.Equal("10.0.0.7", settings.CustomNtpAddress);
        }

        [Fact]
        public async Task Ntp_CameraOnDhcpThatGivesNoServer_IsReadBackWithItsStoredCustomServer()
        {
            await service.SetNtpServerAsync("10.0.0.7", None);
            var second = SimulatedDevices.TryFind("127.0.0.12");
            second.SetParameter("Time.ObtainFromDHCP", "yes");
            second.SetParameter("Time.NTP.VolatileServer", "0.0.0.0");

            var settings = await service.GetNtpSettingsAsync(None);

            Assert.True(settings.IsAllCamerasUsingSameCustomNtp);
            Assert.Equal("10.0.0.7", settings.CustomNtpAddress);
        }

        [Fact]
        public async Task Ntp_CameraBehindRecorderTunnel_IsLeftOutOfTheSummary()
        {
            await cameraNtp.SetNtpServerAsync(First, ntpServer.Value, None);
            await cameraNtp.SetNtpServerAsync(Second, "10.0.0.7", None);
            await recorderNtp.SetNtpServerAsync(Recorder, ntpServer.Value, None);
            var tunneled = await cache.GetAsync(Second);
            cache.AddOrUpdate(tunneled.With(externalDeviceInfo: new TunnelInfo("ACCC8E000099", 80, 443, null)));

            Assert.True((await service.GetNtpSettingsAsync(None)).IsAllCamerasUsingDefaultNtp);
        }

        private class UseHttp : ApplicationSetting<bool>, IUseHttpSetting
        {
            public UseHttp() : base(false) => SetSettingsService(new Store());
        }

        private class Store : ISettingsService
        {
            private readonly Dictionary<object, object> values = new Dictionary<object, object>();

            public T ReadSetting<T>(IReadSetting<T> setting, T defaultValue) => values.TryGetValue(setting, out var v) ? (T)v : defaultValue;

            public void WriteSetting<T>(IReadSetting<T> setting, T value) => values[setting] = value;
        }

        private class NoDelay : IDelayService
        {
            public Task WaitAsync(TimeSpan time) => Task.CompletedTask;

            public Task WaitAsync(TimeSpan time, CancellationToken ct) => Task.CompletedTask;
        }

        private class SiteRecorders : INvrService
        {
            public IReadOnlyCollection<Device> Devices { get; } = new[] { Recorder };

            public bool TryGetDevice(string serialNumber, out Device device) => (device = null) != null;

            public Task<Device> TryGetDeviceByCameraSerialNumberAsync(string cameraSerialNumber) => Task.FromResult<Device>(null);
        }

        /// <summary>The devices of the site's cameras (the stored camera list is outside this job).</summary>
        private class SiteCameras : ICameraService
        {
            public SiteCameras(params Device[] devices) => Devices = devices;

            public IReadOnlyCollection<Device> Devices { get; }
            public IReadOnlyCollection<Camera> Cameras => throw new NotSupportedException();
            public IReadOnlyCollection<Camera> GetCamerasForDevice(string deviceSerialNumber) => throw new NotSupportedException();
            public IReadOnlyCollection<Camera> GetCamerasForDevice(Device device) => throw new NotSupportedException();
            public IReadOnlyCollection<Camera> GetCamerasForDevice(CameraId cameraId) => throw new NotSupportedException();
            public Camera TryGetCamera(CameraId id) => throw new NotSupportedException();
            public Camera TryGetCamera(string deviceSerialNumber, uint videoSourceIndex) => throw new NotSupportedException();
            public bool TryGetCamera(CameraId id, out Camera camera) => throw new NotSupportedException();
            public Device TryGetDevice(string serialNumber) => throw new NotSupportedException();
            public bool TryGetDevice(string serialNumber, out Device device) => throw new NotSupportedException();
            public bool TryGetDevice(CameraId cameraId, out Device device) => throw new NotSupportedException();
            public void AddRange(IEnumerable<StoredCamera> camerasToAdd) => throw new NotSupportedException();
            public void Remove(CameraId id) => throw new NotSupportedException();
            public void NotifyPasswordChanged(CameraId id, string newPassword) => throw new NotSupportedException();
            public Task ReorderCamerasAsync(IEnumerable<Camera> cameras) => throw new NotSupportedException();
        }
    }
}
