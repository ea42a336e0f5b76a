using System.Collections.Specialized;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Applications.NorraRiaAgent.Configuration;
using CameraCompanion.NorraRia.Devices.Private;
using CameraCompanion.NorraRia.Folders.Private;
using CameraCompanion.NorraRia.Private;
using NorraRia.Communication.CommunicationAgents.Private;
using NorraRia.Inventory.Devices.Private;
using CameraCompanion.Settings;
using CameraCompanion.SignIn.OpenId.Private;
using CameraCompanion.SignIn.OpenId.Web;
using CloudStandIn;
using Common.Settings;
using NorraRia.Common.Private;
using NorraRia.Folders.Private;
using NorraRia.Internal.Private;
using NorraRia.Users.Private;
using Xunit;

namespace ObbeVia.Tests
{
    public class CloudTests
    {
        [Fact]
        public async Task A_signed_in_session_creates_a_connected_site_in_the_cloud_the_environment_setting_names()
        {
            using (var server = new CloudServer(FreePort()))
            {
                server.Start();
                var setting = new EnvironmentSetting(server.BaseAddress + "/");
                var session = new OpenIdSessionService();
                var headers = new NameValueCollection { { "Set-Cookie", "session-id=abc123; Path=/" } };
                Assert.True(session.StoreSessionId(new RedirectData(server.BaseAddress + "/oidc/callback?code=1", headers)));

                var json = new JsonSerializer();
                var uris = new UriHelper(new EnvironmentProvider(setting));
                var client = new NorraRiaClient(new AppendHeadersHttpClient(new NorraRiaHeaderProvider(session)), json);
                var folders = new FoldersClient(client, new FolderRequestBuilder(uris, json));
                var users = new UsersClient(client, new UsersRequestBuilder(uris, json));

                var site = await folders.CreateFolderAsync("Shop", null, CancellationToken.None);
                Assert.Equal("Shop", site.Data.Name);
                Assert.Equal("owner@localhost", (await users.GetCurrentUserAsync(CancellationToken.None)).Data.Email);
                Assert.Equal("abc123", new NorraRiaHeaderProvider(session).GetHeader()?.Value);

                // Cloud devices get their address on the same machine.
                var device = new NorraRiaDeviceAddressService(setting).GetDeviceAddress("D1");
                Assert.Equal(new System.Uri(server.BaseAddress).Authority + "/D1", device);
            }
        }

        [Fact]
        public async Task A_site_folder_gets_a_device_with_event_topics_and_loses_it_again()
        {
            using (var server = new CloudServer(FreePort()))
            {
                server.Start();
                var setting = new EnvironmentSetting(server.BaseAddress);
                var json = new JsonSerializer();
                var uris = new UriHelper(new EnvironmentProvider(setting));
                var client = new NorraRiaClient(new AppendHeadersHttpClient(new NorraRiaHeaderProvider(new OpenIdSessionService())), json);
                var ct = CancellationToken.None;

                var site = await new FoldersService(new FoldersClient(client, new FolderRequestBuilder(uris, json))).CreateFolderAsync("Shop", ct);
                var agents = new CommunicationAgentClient(client, new AgentRequestBuilder(uris, json), new AgentResponseParser(json));
                var agent = (await agents.ClaimAgentAsync("agent-token", site.Id, ct)).Data;
                var devices = new DevicesService(new DevicesClient(client, new DeviceRequestBuilder(uris), new DeviceResponseParser(json)), new NorraRiaDeviceAddressService(setting));

                var added = await devices.AddDeviceAsync(new Device("0A1B2C3D4E5F", null), "Entrance", new DeploymentAgentInfo("agent-token", agent.Id), site.Id, ct);
                Assert.Equal(new System.Uri(server.BaseAddress).Authority + "/" + added.Id, added.Address);
                Assert.True(await devices.AddDeviceEventTopicAsync(added.Id, "tns1:VideoSource/MotionAlarm", ct));
                Assert.False(await devices.AddDeviceEventTopicAsync(added.Id, "tns1:VideoSource/MotionAlarm", ct));
                var topic = Assert.Single(await devices.GetDeviceEventTopicsAsync(added.Id, ct));
                Assert.True(await devices.RemoveDeviceEventTopicAsync(added.Id, topic.Id, ct));

                Assert.True(await devices.RemoveDeviceAsync("0A1B2C3D4E5F", ct));
                Assert.Empty(await devices.GetDevicesAsync(site.Id, ct));
            }
        }

        [Fact]
        public async Task Deleting_a_connected_site_removes_every_device_and_agent_in_its_folder()
        {
            using (var server = new CloudServer(FreePort()))
            {
                server.Start();
                var setting = new EnvironmentSetting(server.BaseAddress);
                var json = new JsonSerializer();
                var uris = new UriHelper(new EnvironmentProvider(setting));
                var client = new NorraRiaClient(new AppendHeadersHttpClient(new NorraRiaHeaderProvider(new OpenIdSessionService())), json);
                var ct = CancellationToken.None;
                var site = await new FoldersService(new FoldersClient(client, new FolderRequestBuilder(uris, json))).CreateFolderAsync("Shop", ct);
                var agents = new CameraCompanion.Devices.Applications.NorraRiaAgent.Configuration.Private.CommunicationAgentService(new CommunicationAgentClient(client, new AgentRequestBuilder(uris, json), new AgentResponseParser(json)));
                var devicesClient = new DevicesClient(client, new DeviceRequestBuilder(uris), new DeviceResponseParser(json));
                var devices = new DevicesService(devicesClient, new NorraRiaDeviceAddressService(setting));
                foreach (var serial in new[] { "0A1B2C3D4E5F", "0A1B2C3D4E60" })
                {
                    var agent = (await new CommunicationAgentClient(client, new AgentRequestBuilder(uris, json), new AgentResponseParser(json)).ClaimAgentAsync("token-" + serial, site.Id, ct)).Data;
                    await devices.AddDeviceAsync(new Device(serial, null), serial, new DeploymentAgentInfo("token-" + serial, agent.Id), site.Id, ct);
                }
                var remover = new CameraCompanion.NorraRia.Devices.NorraRiaDeviceRemover(new CameraCompanion.Wrappers.Connect.Devices.Private.DevicesClientWrapper(devicesClient, new NorraRiaDeviceAddressService(setting)), agents, null);

                Assert.True(await remover.RemoveAllDevicesInSiteAsync(site.Id, ct));
                Assert.Empty(await devices.GetDevicesAsync(site.Id, ct));
                Assert.Empty(await agents.GetAllAgentIdsInFolderAsync(site.Id, ct));
            }
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>The environment setting as the settings file gives it.</summary>
        private sealed class EnvironmentSetting : INorraRiaEnvironmentSetting
        {
            public EnvironmentSetting(string value) => Value = value;

            public string DefaultValue => "prod";

            public string Value { get; }

            public void WriteSetting()
            {
            }

            public void SetSettingsService(ISettingsService settingsService)
            {
            }
        }
    }
}
