using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using NorraRia.Inventory;
using Xunit;

namespace NorraRia.Tests
{
    public class CloudClientTests
    {
        private const string Administrator = "db231d97-107c-4292-a036-78a491c2fe06";
        private const string ConnectAdministrator = "de9ead69-0abf-4185-9b63-f8f263736151";
        private const string Viewer = "f7fe7e93-f741-4c06-bbc8-f4989d4d94d0";
        private static readonly CancellationToken Ct = CancellationToken.None;

        [Fact]
        public async Task Folders_are_created_renamed_listed_given_roles_and_deleted()
        {
            using (var cloud = new Cloud())
            {
                var site = (await cloud.Folders.CreateFolderAsync("Site", null, Ct)).Data;
                var child = (await cloud.Folders.CreateFolderAsync("Entrance", site.Id, Ct)).Data;
                Assert.Equal(site.Id, child.Parent.Id);

                var renamed = await cloud.Folders.UpdateFolderAsync(site.Id, "Shop", null, Ct);
                Assert.Equal("Shop", renamed.Data.Name);
                Assert.Equal(new[] { "Shop", "Entrance" }, (await cloud.Folders.GetFoldersAsync(Ct)).Data.Select(f => f.Name));
                Assert.Equal(site.Id, (await cloud.Folders.GetRootFoldersAsync(Ct)).Data.Single().Id);
                Assert.Equal(child.Id, (await cloud.Folders.GetFoldersInFolderAsync(site.Id, Ct)).Data.Single().Id);

                Assert.False((await cloud.Folders.AddRoleInFolderAsync(site.Id, Viewer, Ct)).HasError);
                var role = (await cloud.Folders.GetRolesAsync(child.Id, Ct)).Data.Single();
                Assert.Equal(new[] { Viewer, "Viewer", site.Id }, new[] { role.Id, role.Name, role.InheritedFrom.Id });

                // A folder that still holds a folder is not deleted.
                Assert.Equal(ResponseStatus.Conflict, (await cloud.Folders.DeleteFolderAsync(site.Id, Ct)).Status);
                Assert.False((await cloud.Folders.DeleteFolderAsync(child.Id, Ct)).HasError);
                Assert.False((await cloud.Folders.DeleteFolderAsync(site.Id, Ct)).HasError);
                Assert.Empty((await cloud.Folders.GetFoldersAsync(Ct)).Data);
            }
        }

        [Fact]
        public async Task Users_are_invited_by_email_and_listed_as_collaborators()
        {
            using (var cloud = new Cloud())
            {
                var me = (await cloud.Users.GetCurrentUserAsync(Ct)).Data;
                Assert.Equal("owner@localhost", me.Email);
                var site = (await cloud.Folders.CreateFolderAsync("Site", null, Ct)).Data;

                var invited = await cloud.Users.InviteUserAsync(site.Id, "guard@example.com", new[] { Administrator, ConnectAdministrator }, Ct);
                Assert.True(invited.Data.IsPending);
                Assert.Equal("guard@example.com", (await cloud.Users.GetCollaboratorsAsync(Ct)).Data.Single().Email);
                Assert.Empty((await cloud.Users.GetContactsAsync(Ct)).Data);
                var collaborator = (await cloud.Users.GetUsersWithAccessToFolderAsync(site.Id, Ct)).Data.Single();
                Assert.Equal(new[] { Administrator, ConnectAdministrator }, collaborator.Roles.Select(r => r.Id));

                Assert.False((await cloud.Users.RestrictUserAccessAsync(site.Id, invited.Data.Hid, Ct)).HasError);
                Assert.Empty((await cloud.Users.GetUsersWithAccessToFolderAsync(site.Id, Ct)).Data);
                Assert.False((await cloud.Users.GrantUserAccessAsync(site.Id, invited.Data.Hid, Ct)).HasError);
                Assert.False((await cloud.Users.RemovePendingInvitationAsync(invited.Data.Hid, Ct)).HasError);
                Assert.Empty((await cloud.Users.GetCollaboratorsAsync(Ct)).Data);
            }
        }

        [Fact]
        public async Task Devices_are_added_listed_updated_given_topics_and_removed()
        {
            using (var cloud = new Cloud())
            {
                var site = (await cloud.Folders.CreateFolderAsync("Site", null, Ct)).Data;
                var other = (await cloud.Folders.CreateFolderAsync("Other", null, Ct)).Data;
                var agent = (await cloud.Agents.ClaimAgentAsync("token-1", site.Id, Ct)).Data;

                var device = (await cloud.Devices.AddDeviceAsync("ACCC8E000001", "Door", agent.Id, site.Id, Ct)).Data;
                Assert.Equal(new[] { agent.Id, site.Id }, new[] { device.AgentId.Id, device.FolderId.Id });
                Assert.Equal(device.Id, (await cloud.Devices.GetAllDevicesAsync(Ct)).Data.Single().Id);

                Assert.False((await cloud.Devices.UpdateDeviceAsync(device.Id, other.Id, Ct, "Gate")).HasError);
                Assert.Equal("Gate", (await cloud.Devices.GetDeviceAsync(device.Id, Ct)).Data.Name);
                Assert.Empty((await cloud.Devices.GetDevicesFromFolderAsync(site.Id, Ct)).Data);

                Assert.False((await cloud.Devices.AddDeviceEventTopicAsync(device.Id, "tns1:VideoSource/MotionAlarm", Ct)).HasError);
                var topic = (await cloud.Devices.GetDeviceEventTopicsAsync(device.Id, Ct)).Data.Single();
                Assert.Equal(new[] { device.Id, "tns1:VideoSource/MotionAlarm" }, new[] { topic.DeviceId.Id, topic.Topic });
                Assert.False((await cloud.Devices.RemoveDeviceEventTopicAsync(device.Id, topic.TopicId, Ct)).HasError);
                Assert.Empty((await cloud.Devices.GetDeviceEventTopicsAsync(device.Id, Ct)).Data);

                Assert.False((await cloud.Devices.RemoveDeviceAsync(device.Id, Ct)).HasError);
                Assert.Empty((await cloud.Devices.GetAllDevicesAsync(Ct)).Data);
            }
        }

        [Fact]
        public async Task Agents_are_claimed_listed_given_credentials_and_removed()
        {
            using (var cloud = new Cloud())
            {
                var site = (await cloud.Folders.CreateFolderAsync("Site", null, Ct)).Data;
                var agent = (await cloud.Agents.ClaimAgentAsync("token-1", site.Id, Ct)).Data;
                Assert.Equal(agent.Id, (await cloud.Agents.GetAllAgentsInFolderAsync(site.Id, Ct)).Data.Single().Id);
                Assert.False((await cloud.Agents.SetDefaultCredentialsAsync("token-1", new NetworkCredential("root", "pass"), Ct)).HasError);

                var credentials = new NetworkCredential("root", "secret");
                Assert.False((await cloud.Agents.SetDeviceCredentialsAsync(agent.Id, "ACCC8E000001", credentials, Ct)).Data.CredentialsWork);
                var device = (await cloud.Devices.AddDeviceAsync("ACCC8E000001", "Door", agent.Id, site.Id, Ct)).Data;
                Assert.True((await cloud.Agents.SetDeviceCredentialsAsync(agent.Id, "AC:CC:8E:00:00:01", credentials, Ct)).Data.CredentialsWork);

                // An agent that still serves a device is not removed.
                Assert.Equal(ResponseStatus.Conflict, (await cloud.Agents.RemoveAgentAsync(agent.Id, Ct)).Status);
                await cloud.Devices.RemoveDeviceAsync(device.Id, Ct);
                Assert.False((await cloud.Agents.RemoveAgentAsync(agent.Id, Ct)).HasError);
                Assert.Empty((await cloud.Agents.GetAllAgentsInFolderAsync(site.Id, Ct)).Data);
            }
        }

        [Fact]
        public async Task An_unexpected_status_becomes_the_converted_status()
        {
            using (var cloud = new Cloud())
            {
                var response = await cloud.Folders.GetFolderAsync("missing", Ct);

                Assert.Equal(ResponseStatus.NotFound, response.Status);
                Assert.Null(response.Data);
            }
        }

        [Fact]
        public async Task A_body_that_does_not_parse_is_a_protocol_error()
        {
            using (var cloud = new Cloud(start: false))
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(cloud.BaseAddress + "/");
                listener.Start();
                var answer = listener.GetContextAsync().ContinueWith(t =>
                {
                    var bytes = Encoding.UTF8.GetBytes("<html>maintenance</html>");
                    t.Result.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    t.Result.Response.Close();
                });

                var response = await cloud.Users.GetCurrentUserAsync(Ct);
                await answer;

                Assert.Equal(ResponseStatus.ProtocolError, response.Status);
            }
        }

        [Fact]
        public async Task No_server_is_a_network_error()
        {
            using (var cloud = new Cloud(start: false))
            {
                var response = await cloud.Folders.GetFoldersAsync(Ct);

                Assert.Equal(ResponseStatus.NetworkError, response.Status);
                Assert.True(response.HasError);
            }
        }
    }
}
