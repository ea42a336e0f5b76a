using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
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
using CameraCompanion.Devices.Applications.Private.Characteristics;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.DeviceConnection.Private;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.LiveView.DoorStation.NotificationApplication.Private;
using CameraCompanion.SecurityMode;
using CameraCompanion.Settings;
using CameraCompanion.SetupWizard.InstallCameras;
using CameraCompanion.SignIn.SolmeBex.OAuth.Private;
using CameraCompanion.SignIn.SolmeBex.Private;
using CameraCompanion.Sites.Access.Password;
using CameraCompanion.Wrappers.Vapix.Application.Private;
using CameraCompanion.Wrappers.Vapix.Param;
using CloudStandIn;
using Common.FileSystem.Private;
using Common.Net;
using Common.Settings;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ObbeVia.Tests
{
    /// <summary>
    /// The door station notifier add-on set up during camera installation: started on the device,
    /// configured over its CGI (played by a loopback listener on the device's address), then the
    /// device is registered with the notification service of the cloud stand-in.
    /// </summary>
    public class DoorStationAppTests
    {
        private const string Serial = "ACCC8E000011";

        [Fact]
        public async Task Installing_a_door_station_starts_the_notifier_and_registers_it_for_its_call_events()
        {
            var (app, server, requests) = await InstallAsync("{\"data\":{\"nsKeyHash\":\"h1\",\"secret\":\"s1\",\"eventTypes\":[\"Call\"]}}");
            using (server)
            {
                Assert.True(app.Running);
                var request = JObject.Parse(Assert.Single(requests));
                Assert.Equal("configure", (string)request["method"]);
                Assert.NotEmpty((string)request["parameters"]["salt"]);
                Assert.Equal(new Uri(server.BaseAddress).Authority, (string)request["parameters"]["notificationServiceNode"]);
                var registered = server.NotifyingDevices[Serial];
                Assert.Equal("s1", (string)registered["Secret"]);
                Assert.Equal("h1", (string)registered["NsKeyHash"]);
                Assert.Equal(new[] { "Call" }, registered["Subscriptions"].ToObject<string[]>());
            }
        }

        [Fact]
        public async Task A_notifier_answer_without_data_leaves_the_device_unregistered_and_the_installation_going()
        {
            var (_, server, requests) = await InstallAsync("{\"error\":{\"code\":1}}");
            using (server)
            {
                Assert.Single(requests);
                Assert.Empty(server.NotifyingDevices);
            }
        }

        private static async Task<(SimulatedApplication, CloudServer, List<string>)> InstallAsync(string addOnAnswer)
        {
            SimulatedDevices.Reset();
            var app = new SimulatedApplication { Name = "drstn_notifier", Version = "1.1.1" };
            var door = SimulatedDevices.TryFindBySerialNumber(Serial);
            door.Applications.Add(app);
            var server = new CloudServer(FreePort(IPAddress.Loopback));
            server.Start();

            var client = new ClientCredentialsService();
            var tokens = new TokenCredentialsService(new SignInTests.TokenSetting(), new StringProtector(), client);
            tokens.StoreCredentials(await SignInTests.SignInAsync(new OAuthService(), SignInTests.Endpoints(), client));

            // The device answers VAPIX and its add-on's CGI on one HTTP port.
            var address = IPAddress.Parse(door.Address);
            var port = door.HttpPort = FreePort(address);
            var cache = new DeviceConnectionInfoCache();
            cache.AddOrUpdate(new DeviceConnectionInfo(Serial, address.ToString(), new SecurityModeInfo((uint)port, 443, SecurityModePolicies.Http)));
            var converter = new ToVapixDeviceConverter(new Lazy<IConnectionInfoProvider>(() => new ConnectionInfoProvider(cache, new DeviceConnectionInfoConverter(null, null, null))), null, new UseHttp());
            var parameters = new ParamClientWrapper(new ParamClient(), converter);
            var hosts = new Hosts(server.BaseAddress);
            var service = new DoorStationApplicationService(
                new ApplicationClientWrapper(new ApplicationClient(), converter), new AssemblyResourceLoader(), new SaltService(hosts), new ProxyProvider(),
                new NotificationsService(hosts), tokens, new BasicAuthenticationWebTaskClient(new BasicAuthenticationHttpTaskClient(new UserAgentConfiguration(new ProductVersion()))),
                cache, new AcapCharacteristicsLookup(parameters), new NoDelay(), new NotificationAcapInfoBuilder(parameters));

            var requests = new List<string>();
            using (var addOn = new HttpListener { AuthenticationSchemes = AuthenticationSchemes.Basic })
            {
                addOn.Prefixes.Add($"http://{address}:{port}/local/drstn_notifier/");
                addOn.Start();
                addOn.BeginGetContext(result =>
                {
                    var context = addOn.EndGetContext(result);
                    using (var reader = new StreamReader(context.Request.InputStream))
                    {
                        requests.Add(((HttpListenerBasicIdentity)context.User.Identity).Password == "pass" ? reader.ReadToEnd() : "wrong credentials");
                    }

                    var bytes = Encoding.UTF8.GetBytes(addOnAnswer);
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }, null);

                var camera = new InstallCamera("Door", new NetworkCredential("root", "pass"), 0, false, false, 1, Serial, null, default, "I8016-LVE", "10.12.114", null, ProductType.DoorStation);
                await new DoorStationNotificationInstallation(service, tokens).InstallApplicationAsync(new[] { camera }, new CameraApplication[0], "pass", CancellationToken.None);
            }

            SimulatedDevices.Reset();
            return (app, server, requests);
        }

        private static int FreePort(IPAddress address)
        {
            var listener = new TcpListener(address, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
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
