using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix.Applications;
using Axis.Vapix.Param;
using Axis.Vapix.Simulation;
using Axis.Web.Cryptography;
using Axis.Web.Notifications;
using Axis.Web.OAuth;
using CameraCompanion.Cameras;
using CameraCompanion.Common.Delay;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Applications.Private.Characteristics;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.DeviceConnection.Private;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.LiveView.DoorStation.NotificationApplication;
using CameraCompanion.LiveView.DoorStation.NotificationApplication.Private;
using CameraCompanion.Metadata;
using CameraCompanion.SecurityMode;
using CameraCompanion.Settings;
using CameraCompanion.SetupWizard.InstallCameras;
using CameraCompanion.SignIn.SolmeBex.OAuth.Private;
using CameraCompanion.SignIn.SolmeBex.Private;
using CameraCompanion.Sites.Access.Password;
using CameraCompanion.Wrappers.Vapix.Application.Private;
using CameraCompanion.Wrappers.Vapix.Param;
using CloudStandIn;
using Common.Net;
using Common.Settings;
using Xunit;

namespace ObbeVia.Tests
{
    /// <summary>
    /// The door station notifier add-on set up during camera installation: installed and started on the simulated door
    /// station, configured over its CGI with the device's log-in, then the device is registered with the notification
    /// service of the cloud stand-in and subscribed to the events the add-on names.
    /// </summary>
    public class DoorStationAppTests
    {
        private const string Serial = "ACCC8E000017";

        [Fact]
        public async Task Installing_a_door_station_starts_the_notifier_and_registers_it_for_its_call_events()
        {
            SimulatedDevices.Reset();
            SimulatedHttpResponder.EnsureStarted();
            var door = SimulatedDevices.TryFindBySerialNumber(Serial);
            using (var server = new CloudServer(SignInTests.FreePort()))
            {
                server.Start();
                var client = new ClientCredentialsService();
                var tokens = new TokenCredentialsService(new SignInTests.TokenSetting(), new StringProtector(), client);
                tokens.StoreCredentials(await SignInTests.SignInAsync(new OAuthService(), SignInTests.Endpoints(), client));

                var cache = new DeviceConnectionInfoCache();
                cache.AddOrUpdate(new DeviceConnectionInfo(Serial, door.Address, new SecurityModeInfo((uint)door.HttpPort, (uint)door.HttpsPort, SecurityModePolicies.Http)));
                var converter = new ToVapixDeviceConverter(new Lazy<IConnectionInfoProvider>(() => new ConnectionInfoProvider(cache, new DeviceConnectionInfoConverter(null, null, null))), null, new UseHttp());
                var parameters = new ParamClientWrapper(new ParamClient(), converter);
                var hosts = new Hosts(server.BaseAddress);
                var service = new DoorStationApplicationService(
                    new ApplicationClientWrapper(new ApplicationClient(), converter), new SignInJobTests.ProgramResources(), new SaltService(hosts), new ProxyProvider(),
                    new NotificationsService(hosts), tokens, new BasicAuthenticationWebTaskClient(new BasicAuthenticationHttpTaskClient(new UserAgentConfiguration(new ProductVersion()))),
                    cache, new AcapCharacteristicsLookup(parameters), new NoDelay(), new NotificationAcapInfoBuilder(parameters));

                var camera = new InstallCamera("Door", new NetworkCredential("root", "pass"), 0, false, false, 1, Serial, null, default, door.Model, door.Firmware, null, ProductType.DoorStation);
                await new DoorStationNotificationInstallation(service, tokens).InstallApplicationAsync(new[] { camera }, new CameraApplication[0], "pass", CancellationToken.None);

                Assert.Contains(door.Applications, a => a.Name == "drstn_notifier" && a.Running);
                Assert.Equal(new Uri(server.BaseAddress).Authority, (string)door.NotifierConfiguration["notificationServiceNode"]);
                var registered = server.NotifyingDevices[Serial];
                Assert.Equal(door.NotifierSecret, (string)registered["Secret"]);
                Assert.NotEmpty((string)registered["NsKeyHash"]);
                Assert.Equal(new[] { MetadataEventTopicsForConnect.CallStateEventTopic, MetadataEventTopicsForConnect.CallStateChangeEventTopic }, registered["Subscriptions"].ToObject<string[]>());

                // The add-on's CGI refuses the device's log-in with a wrong password.
                var refused = await Assert.ThrowsAsync<DoorStationApplicationException>(() => service.ConfigureApplicationAsync(new Device(Serial, new NetworkCredential("root", "wrong")), CancellationToken.None));
                Assert.Equal(HttpStatusCode.Unauthorized, ((HttpWebResponse)((WebException)refused.InnerException).Response).StatusCode);
            }

            SimulatedDevices.Reset();
        }

        /// <summary>The web-service setting pointing at the cloud stand-in.</summary>
        private sealed class Hosts : Axis.Web.WebService.IAxisWebServiceHostsService
        {
            private readonly string host;

            public Hosts(string host) => this.host = host;

            public IEnumerable<Uri> GetAxisWebServiceHosts() => new[] { new Uri(host) };

            public Uri GetAxisSoapWebServiceHost() => null;

            public string GetAxisRestWebServiceHost() => host;
        }

        /// <summary>The service waits 15 s and 3 s around the start; the delay is replaceable for tests.</summary>
        private sealed class NoDelay : IDelayService
        {
            public Task WaitAsync(TimeSpan time) => Task.CompletedTask;

            public Task WaitAsync(TimeSpan time, CancellationToken ct) => Task.CompletedTask;
        }

        private sealed class UseHttp : ApplicationSetting<bool>, IUseHttpSetting
        {
            public UseHttp() : base(false) => SetSettingsService(new Store());
        }

        private sealed class Store : ISettingsService
        {
            public T ReadSetting<T>(IReadSetting<T> setting, T defaultValue) => defaultValue;

            public void WriteSetting<T>(IReadSetting<T> setting, T value) { }
        }
    }
}
