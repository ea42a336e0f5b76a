using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.RemoteAccess;
using Axis.Vapix.Applications;
using Axis.Vapix.Common.Net;
using Axis.Vapix.Param;
using Axis.Vapix.Simulation;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Applications.Private.Characteristics;
using CameraCompanion.Devices.DeviceConnection.Private;
using CameraCompanion.RemoteAccess;
using CameraCompanion.RemoteAccess.Installation;
using CameraCompanion.RemoteAccess.Installation.Acap.Private;
using CameraCompanion.RemoteAccess.Installation.Private;
using CameraCompanion.RemoteAccess.Installation.Private.Net;
using CameraCompanion.SecurityMode;
using CameraCompanion.Settings;
using CameraCompanion.Wrappers.Vapix.Application.Private;
using CameraCompanion.Wrappers.Vapix.Param;
using Common.Net;
using Common.Settings;
using Xunit;

namespace ObbeVia.Tests
{
    public class RemoteAccessSetupTests
    {
        private const string Serial = "ACCC8E000011";
        private static readonly Device Camera = new Device(Serial, new NetworkCredential("root", "pass"));
        private readonly DeviceConnectionInfoCache cache = new DeviceConnectionInfoCache();
        private readonly ToVapixDeviceConverter converter;

        public RemoteAccessSetupTests()
        {
            SimulatedDevices.Reset();
            cache.AddOrUpdate(new DeviceConnectionInfo(Serial, "127.0.0.11", new SecurityModeInfo(80, 443, SecurityModePolicies.Http)));
            converter = new ToVapixDeviceConverter(new Lazy<IConnectionInfoProvider>(() => new ConnectionInfoProvider(cache, new DeviceConnectionInfoConverter(null, null, null))), null, new UseHttp());
        }

        private SimulatedDevice Simulated => SimulatedDevices.TryFindBySerialNumber(Serial);

        private ParamClientWrapper Params => new ParamClientWrapper(new ParamClient(), converter);

        [Fact]
        public async Task The_remote_access_application_is_started_and_stopped_on_a_camera()
        {
            var app = new SimulatedApplication { Name = "RemoteAccess" };
            Simulated.Applications.Add(app);
            var service = new RemoteAccessStartStopService(new ApplicationClientWrapper(new ApplicationClient(), converter));

            Assert.Equal(RemoteAccessStatus.Running, await service.StartAsync(Camera, CancellationToken.None));
            Assert.True(app.Running);
            Assert.Equal(RemoteAccessStatus.Stopped, await service.StopAsync(Camera, CancellationToken.None));
            Assert.Equal(RemoteAccessStatus.Error, await service.StopAsync(Camera, CancellationToken.None));
        }

        [Fact]
        public async Task The_discontinued_remote_access_application_reads_as_not_supported()
        {
            var applications = new ApplicationClientWrapper(new ApplicationClient(), converter);
            var status = new RemoteAccessAcapStatusService(applications, new AcapCharacteristicsLookup(Params),
                new OnetimeSetupStatusService(Params, null), new RemoteAccessStartStopService(applications));

            Assert.Equal(RemoteAccessStatus.NotSupported, await status.GetStatusAsync(Camera, CancellationToken.None));
        }

        [Fact]
        public async Task The_one_time_setup_parameter_tells_waiting_from_configured()
        {
            var check = new AcapConfigurationCheckService(Params);
            var waiting = new OnetimeSetupStatusService(Params, null);
            Assert.False(await check.IsAcapConfiguredAsync(Camera, CancellationToken.None));

            Simulated.SetParameter("RemoteAccess.OneTimeSetup", "0");
            Assert.True(await waiting.IsAcapWaitingToBeConfiguredAsync(Camera, CancellationToken.None));
            Assert.False(await check.IsAcapConfiguredAsync(Camera, CancellationToken.None));

            Simulated.SetParameter("RemoteAccess.OneTimeSetup", "1");
            Assert.False(await waiting.IsAcapWaitingToBeConfiguredAsync(Camera, CancellationToken.None));
            Assert.True(await check.IsAcapConfiguredAsync(Camera, CancellationToken.None));
        }

        [Fact]
        public async Task The_application_gets_the_proxy_of_this_machine()
        {
            foreach (var name in new[] { "ProxyEnable", "ProxyHost", "ProxyPort" })
            {
                Simulated.SetParameter("RemoteAccess." + name, "");
            }

            await new ProxySettingsService(new Proxy(null), Params).SetAcapProxySettingsAsync(Camera, CancellationToken.None);
            Assert.Equal("", Simulated.GetParameter("RemoteAccess.ProxyHost"));

            await new ProxySettingsService(new Proxy(new Uri("http://127.0.0.1:3128")), Params).SetAcapProxySettingsAsync(Camera, CancellationToken.None);
            Assert.Equal("127.0.0.1", Simulated.GetParameter("RemoteAccess.ProxyHost"));
            Assert.Equal("3128", Simulated.GetParameter("RemoteAccess.ProxyPort"));
        }

        [Fact]
        public async Task One_time_setup_on_a_device_that_refuses_the_connection_fails()
        {
            var retriever = new CameraCompanion.RemoteAccess.Installation.Private.IpAddressRetriever(cache, new DnsAddressResolver());
            var oneTimeSetup = new AcapOneTimeSetupService(null, null, null, null, retriever);
            var service = new ConfigureRemoteAccessService(() => new TcpClientWrapper(), new ApplicationCertificateService(), oneTimeSetup, null);

            Assert.Equal(RemoteAccessInstallationResult.Failed, await service.SetupRemoteAccessAcapAsync(Camera, CancellationToken.None));
        }

        private sealed class Proxy : IProxyProvider
        {
            private readonly Uri proxy;

            public Proxy(Uri proxy) => this.proxy = proxy;

            public IWebProxy GetDefaultWebProxy() => null;

            public Task<Uri> TryGetProxyUriToUseAsync(Uri destinationUri, CancellationToken ct) => Task.FromResult(proxy);
        }

        private sealed class UseHttp : ApplicationSetting<bool>, IUseHttpSetting
        {
            public UseHttp() : base(false) => SetSettingsService(new Store());
        }

        private sealed class Store : ISettingsService
        {
            private readonly Dictionary<object, object> values = new Dictionary<object, object>();

            public T ReadSetting<T>(IReadSetting<T> setting, T defaultValue) => values.TryGetValue(setting, out var v) ? (T)v : defaultValue;

            public void WriteSetting<T>(IReadSetting<T> setting, T value) => values[setting] = value;
        }
    }
}
