using System;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix.ApiDiscovery;
using Axis.Vapix.BasicDeviceInformation;
using Axis.Vapix.DateAndTime;
using Axis.Vapix.Maintenance;
using Axis.Vapix.Nvr.Info;
using Axis.Vapix.Nvr.Ipv4;
using Axis.Vapix.Nvr.Ipv6;
using Axis.Vapix.Param;
using Axis.Vapix.ResolutionFinder;
using Axis.Vapix.Simulation;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Api.Private;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.DeviceConnection.Private;
using CameraCompanion.Devices.Discovery.Private;
using CameraCompanion.Devices.Ipv6;
using CameraCompanion.Devices.NetworkSettings.Private;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Devices.ResolutionFinder.Private;
using CameraCompanion.Devices.TimeSettings;
using CameraCompanion.Devices.TimeSettings.Private;
using CameraCompanion.Devices.TimeSettings.Private.Ntp;
using CameraCompanion.SecurityMode;
using CameraCompanion.Sites.Access.User;
using CameraCompanion.Sites.Access.User.Private.CameraUsers.Private;
using CameraCompanion.Wrappers.Vapix.BasicDeviceInformation.Private;
using CameraCompanion.Wrappers.Vapix.Maintenance.Private;
using CameraCompanion.Wrappers.Vapix.NetworkSettings.Private;
using CameraCompanion.Wrappers.Vapix.Nvr.Ipv4.Private;
using CameraCompanion.Wrappers.Vapix.Nvr.Ipv6.Private;
using CameraCompanion.Wrappers.Vapix.Param;
using Common.Settings;
using Xunit;

namespace ObbeVia.Tests
{
    public class DeviceSettingsTests
    {
        private static readonly CancellationToken None = CancellationToken.None;
        private static readonly Device Camera = new Device("ACCC8E000011", new NetworkCredential("root", "pass"));
        private static readonly Device Recorder = new Device("ACCC8E000099", new NetworkCredential("root", "pass"));

        private class UseHttp : ApplicationSetting<bool>, IUseHttpSetting
        {
            public UseHttp() : base(false) => SetSettingsService(new Store());
        }

        private class Store : ISettingsService
        {
            private readonly System.Collections.Generic.Dictionary<object, object> values = new System.Collections.Generic.Dictionary<object, object>();

            public T ReadSetting<T>(IReadSetting<T> setting, T defaultValue) => values.TryGetValue(setting, out var v) ? (T)v : defaultValue;

            public void WriteSetting<T>(IReadSetting<T> setting, T value) => values[setting] = value;
        }

        /// <summary>The program's conversion chain from a device to the simulated device at its known address.</summary>
        private static ToVapixDeviceConverter Converter()
        {
            SimulatedDevices.Reset();
            var cache = new DeviceConnectionInfoCache();
            var modes = new SecurityModeInfo(80, 443, SecurityModePolicies.Http);
            cache.AddOrUpdate(new DeviceConnectionInfo(Camera.SerialNumber, "127.0.0.11", modes));
            cache.AddOrUpdate(new DeviceConnectionInfo(Recorder.SerialNumber, "127.0.0.19", modes));
            var provider = new ConnectionInfoProvider(cache, new DeviceConnectionInfoConverter(null, null, null));
            return new ToVapixDeviceConverter(new Lazy<IConnectionInfoProvider>(() => provider), null, new UseHttp());
        }

        private static ApiService Apis(ToVapixDeviceConverter converter) => new ApiService(
            new ApiDescriptionsRetriever(new ApiDiscoveryClient(), new ParamClientWrapper(new ParamClient(), converter), new InfoClient(),
                new BasicDeviceInformationClientWrapper(new BasicDeviceInformationClient(), converter)),
            converter);

        private static DateTimeService DateTimes(ToVapixDeviceConverter converter, UserAccessLevel level)
        {
            var user = new CurrentUserService(null, null, null);
            user.SetCurrentUser(level);
            return new DateTimeService(converter, new DateClient(), new Axis.Vapix.Nvr.DateAndTime.DateTimeClient(), new TimeClient(), Apis(converter), user);
        }

        [Fact]
        public async Task DateAndTime_SetOnCameraAndRecorder_IsReadBackFromEachDevice()
        {
            var service = DateTimes(Converter(), UserAccessLevel.Administrator);
            var wanted = DateTime.Now.AddDays(-3);

            Assert.True(await service.SetDateTimeAsync(Camera, ProductType.Camera, wanted, None));
            Assert.True(await service.SetDateTimeAsync(Recorder, ProductType.PritaRo, wanted.AddHours(5), None));

            Assert.True((await service.GetDateTimeAsync(Camera, ProductType.Camera, None)).TryGetResponse(out var camera));
            Assert.True((await service.GetDateTimeAsync(Recorder, ProductType.PritaRo, None)).TryGetResponse(out var recorder));
            Assert.InRange((camera.ToLocalTime() - wanted).TotalSeconds, -1, 5);
            Assert.InRange((recorder - wanted.AddHours(5)).TotalSeconds, -1, 5);
        }

        [Fact]
        public async Task DateAndTime_UnknownProductOrWrongProduct_FailsWithoutThrowing()
        {
            var service = DateTimes(Converter(), UserAccessLevel.Administrator);

            Assert.False((await service.GetDateTimeAsync(Camera, ProductType.Unknown, None)).TryGetResponse(out _));
            Assert.False(await service.SetDateTimeAsync(Camera, ProductType.PritaRo, DateTime.Now, None));
        }

        [Fact]
        public async Task RecorderIpv6_Enable_IsReportedEnabledWithAnAddress()
        {
            var converter = Converter();
            var service = new NvrNetworkSettingsService(
                new NvrIpv6ClientWrapper(new Ipv6Client(), converter, new NvrIpv6AddressCache()),
                new NvrIpv4ClientWrapper(new Ipv4Client(), converter),
                new NetworkSettingsClientWrapper(new Axis.Vapix.NetworkSettings.NetworkSettingsClient(), converter),
                Apis(converter));

            Assert.Equal(Ipv6Status.SupportedAndDisabled, (await service.GetIpv6InfoAsync(Recorder, None)).Ipv6Status);
            Assert.True(await service.EnableIpv6Async(Recorder, None));
            var info = await service.GetIpv6InfoAsync(Recorder, None);
            Assert.Equal(Ipv6Status.SupportedAndEnabled, info.Ipv6Status);
            Assert.StartsWith("fe80::", info.Ipv6Address);
            Assert.Equal("127.0.0.19", (await service.GetIpv4InfoAsync(Recorder, None)).Address);

            // A camera is no recorder: enabling fails quietly.
            Assert.False(await service.EnableIpv6Async(Camera, None));
        }

        [Fact]
        public async Task PrivacyMaskResolution_CameraHasOne_RecorderGivesNull()
        {
            var service = new ResolutionFinderService(new ResolutionFinderClient(), Converter());

            Assert.Equal("1920x1080", await service.TryGetPrivacyMaskResolutionAsync(Camera, None));
            Assert.Null(await service.TryGetPrivacyMaskResolutionAsync(Recorder, None));
        }

        [Fact]
        public async Task ServerReport_IsWrittenByTheDevice()
        {
            var report = await new ServerReportClientWrapper(new ServerReportClient(), Converter()).GenerateServerReportAsync(Camera, None);

            Assert.Contains("ACCC8E000011", report);
            Assert.Contains("root.Time.POSIXTimeZone=", report);
        }
        [Fact]
        public async Task CameraNtp_SetDefaultThenCustom_IsReadBackAsSuch()
        {
            var converter = Converter();
            var ntpServer = new CameraCompanion.Settings.NtpServer();
            ntpServer.SetSettingsService(new Store());
            var service = new NtpSettingsService(new CameraDeviceNtpService(new ParamClientWrapper(new ParamClient(), converter), ntpServer), null, ntpServer);

            Assert.False((await service.GetNtpSettingsAsync(Camera, ProductType.Camera, None)).IsConfigured);
            Assert.True(await service.SetNtpServerAsync(new NtpParameter(Camera, ProductType.Camera), None));
            Assert.True((await service.GetNtpSettingsAsync(Camera, ProductType.Camera, None)).IsUsingDefaultNtp);

            Assert.True(await service.SetNtpServerAsync(new NtpParameter(Camera, ProductType.Camera, "10.0.0.5"), None));
            var custom = await service.GetNtpSettingsAsync(Camera, ProductType.Camera, None);
            Assert.True(custom.IsUsingCustomNtp);
            Assert.Equal("10.0.0.5", custom.CustomNtpAddress);
            Assert.Equal("no", SimulatedDevices.TryFind("127.0.0.11").GetParameter("Time.ObtainFromDHCP"));
        }
    }
}
