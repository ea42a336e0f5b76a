// Stand-in for the maker's cloud service that 006_NorraRia calls: folders with roles, users and
// invitations, devices with event topics, communication agents. HttpListener on 127.0.0.1; all state
// is kept in memory and every answer carries the status and JSON that the 006 clients expect.
namespace CloudStandIn
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Text;
    using System.Threading.Tasks;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public sealed partial class CloudServer : IDisposable
    {
        public const string DefaultUserEmail = "owner@localhost";

        // The service's roles by id (the ids 004 sends, Wrappers/Connect/Folders/Private/RoleConstants.cs).
        private static readonly Dictionary<string, string> RoleNames = new Dictionary<string, string>
        {
            ["de9ead69-0abf-4185-9b63-f8f263736151"] = "ConnectAdministrator",
            ["db231d97-107c-4292-a036-78a491c2fe06"] = "Administrator",
            ["e7acfed7-4196-43a7-89b6-3512ebbeff19"] = "Operator",
            ["f7fe7e93-f741-4c06-bbc8-f4989d4d94d0"] = "Viewer",
        };

        private readonly HttpListener listener = new HttpListener();
        private readonly object sync = new object();
        private readonly User self;
        private readonly List<User> users = new List<User>();
        private readonly List<Folder> folders = new List<Folder>();
        private readonly List<Device> devices = new List<Device>();
        private readonly List<Agent> agents = new List<Agent>();

        public CloudServer(int port, string userEmail = DefaultUserEmail)
        {
            BaseAddress = $"http://127.0.0.1:{port}";
            listener.Prefixes.Add(BaseAddress + "/");
            self = new User { Email = userEmail };
            users.Add(self);
        }

        public string BaseAddress { get; }

        public void Start()
        {
            listener.Start();
            Task.Run(ServeAsync);
        }

        public void Dispose() => listener.Close();

        private async Task ServeAsync()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception) when (!listener.IsListening)
                {
                    return;
                }

                Answer(context);
            }
        }

        private void Answer(HttpListenerContext context)
        {
            if (context.Request.Url.AbsolutePath == "/oauth/authorize")
            {
                Authorize(context);
                return;
            }

            (int Status, JToken Body) result;
            try
            {
                string text;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    text = reader.ReadToEnd();
                }

                var body = string.IsNullOrWhiteSpace(text) ? new JObject() : JObject.Parse(text);
                var path = context.Request.Url.AbsolutePath.Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
                lock (sync)
                {
                    result = path[0] == "sites" ? Sites(context.Request.HttpMethod, path, context.Request.Headers["Authorization"], body) : path[0] == "salt" || path[0] == "notifications" ? Notifications(context.Request.HttpMethod, path, context.Request.Headers["Authorization"], body) : Route(context.Request.HttpMethod, path, context.Request.Url.Query.TrimStart('?'), body);
                }
            }
            catch (Exception e) when (e is JsonException || e is ArgumentException || e is InvalidCastException)
            {
                result = (400, null);
            }

            var response = context.Response;
            response.StatusCode = result.Status;
            if (result.Body != null)
            {
                var bytes = Encoding.UTF8.GetBytes(result.Body.ToString(Formatting.None));
                response.ContentType = "application/json";
                response.ContentLength64 = bytes.Length;
                response.OutputStream.Write(bytes, 0, bytes.Length);
            }

            response.Close();
        }

        private (int, JToken) Route(string method, string[] p, string query, JObject body)
        {
            // Ids stand at the odd places of a path: "folders/{id}/roles" has the shape "folders/*/roles".
            var shape = string.Join("/", p.Select((s, i) => i % 2 == 1 ? "*" : s));
            if ((p[0] == "users" && p.Length > 1 && p[1] != "self") || (shape == "communicationagents/*" && method == "POST" && p[1] != "claim"))
            {
                return (404, null);
            }

            var folder = p[0] == "folders" && p.Length > 1 ? folders.FirstOrDefault(f => f.Id == p[1]) : null;
            var device = p[0] == "devices" && p.Length > 1 ? devices.FirstOrDefault(d => d.Id == p[1]) : null;
            if ((p[0] == "folders" && p.Length > 1 && folder == null && !(p[1] == "root" && shape == "folders/*/folders"))
                || (p[0] == "devices" && p.Length > 1 && device == null))
            {
                return (404, null);
            }

            switch (method + " " + shape)
            {
                case "GET folders":
                    return (200, new JArray(folders.Select(Json)));
                case "POST folders":
                    return CreateFolder(Text(body, "name"), RefId(body, "parentId"));
                case "GET folders/*":
                    return (200, Json(folder));
                case "POST folders/*":
                    return UpdateFolder(folder, Text(body, "name"), RefId(body, "parentId"));
                case "DELETE folders/*":
                    return DeleteFolder(folder);
                case "GET folders/*/folders":
                    var recursive = query.Equals("recursive=True", StringComparison.OrdinalIgnoreCase);
                    return (200, new JArray(folders.Where(f => recursive ? IsBelow(f, folder?.Id) : f.ParentId == folder?.Id).Select(Json)));
                case "GET folders/*/roles":
                    return (200, new JArray(Lineage(folder).SelectMany(f => f.RoleIds.Select(r => new JObject
                    {
                        ["id"] = r, ["name"] = RoleNames[r], ["inheritedFrom"] = f == folder ? null : Ref(f.Id),
                    }))));
                case "POST folders/*/roles":
                    var roleId = RefId(body, "roleId");
                    if (roleId == null || !RoleNames.ContainsKey(roleId))
                    {
                        return (400, null);
                    }

                    if (!folder.RoleIds.Contains(roleId))
                    {
                        folder.RoleIds.Add(roleId);
                    }

                    return (201, null);
                case "GET folders/*/collaborators":
                    return (200, new JArray(folder.Access.Select(a => Json(users.First(u => u.Hid == a.Key), a.Value))));
                case "POST folders/*/collaborators":
                    var granted = users.FirstOrDefault(u => u.Hid == Text(body, "hid"));
                    if (granted == null)
                    {
                        return (404, null);
                    }

                    if (!folder.Access.ContainsKey(granted.Hid))
                    {
                        folder.Access[granted.Hid] = new List<string>();
                    }

                    return (201, Json(granted));
                case "DELETE folders/*/collaborators/*":
                    return folder.Access.Remove(p[3]) ? (204, null) : (404, null);
                case "POST folders/*/invites":
                    return Invite(folder, Text(body, "email"), (Get(body, "roleIds") as JArray)?.Select(r => Text((JObject)r, "id")).ToList());
                case "GET folders/*/devices":
                    return (200, new JArray(devices.Where(d => d.FolderId == folder.Id).Select(Json)));
                case "GET folders/*/communicationagents":
                    return (200, new JArray(agents.Where(a => a.FolderId == folder.Id).Select(a => new JObject
                    {
                        ["id"] = a.Id, ["name"] = a.Name, ["type"] = "deploymentAgent",
                    })));
                case "GET users/*":
                    return (200, Json(self));
                case "GET users/*/collaborators":
                    return (200, new JArray(Collaborators().Select(u => Json(u))));
                case "GET users/*/contacts":
                    return (200, new JArray(Collaborators().Where(u => !u.Pending).Select(u => Json(u))));
                case "DELETE users/*/collaborators/*":
                    return RemoveInvitation(p[3]);
                case "GET devices":
                    return (200, new JArray(devices.Select(Json)));
                case "POST devices":
                    return AddDevice(Text(body, "serialNumber"), Text(body, "name"), RefId(body, "agent"), RefId(body, "folder"));
                case "GET devices/*":
                    return (200, Json(device));
                case "POST devices/*":
                    return UpdateDevice(device, Text(body, "name"), RefId(body, "folder"));
                case "DELETE devices/*":
                    devices.Remove(device);
                    return (204, null);
                case "GET devices/*/topics":
                    return (200, new JArray(device.Topics.Select(t => Json(device, t))));
                case "POST devices/*/topics":
                    var topic = Text(body, "topic");
                    if (string.IsNullOrWhiteSpace(topic) || device.Topics.Any(t => t.Value == topic))
                    {
                        return (string.IsNullOrWhiteSpace(topic) ? 400 : 409, null);
                    }

                    var added = new KeyValuePair<string, string>(NewId(), topic);
                    device.Topics.Add(added);
                    return (201, Json(device, added));
                case "DELETE devices/*/topics/*":
                    return device.Topics.RemoveAll(t => t.Key == p[3]) > 0 ? (204, null) : (404, null);
                case "POST communicationagents/*":
                    return ClaimAgent(Text(body, "token"), RefId(body, "folder"));
                case "POST communicationagents/*/credentials":
                    return SetDefaultCredentials(agents.FirstOrDefault(a => a.Token == p[1]), Text(body, "username"), Text(body, "password"));
                case "DELETE communicationagents/*":
                    return RemoveAgent(agents.FirstOrDefault(a => a.Id == p[1]));
                case "POST communicationagents/*/devices/*/credentials":
                    return SetDeviceCredentials(agents.FirstOrDefault(a => a.Id == p[1]), p[3], Text(body, "username"), Text(body, "password"));
                default:
                    return (404, null);
            }
        }

        private (int, JToken) CreateFolder(string name, string parentId)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return (400, null);
            }

            if (parentId != null && folders.All(f => f.Id != parentId))
            {
                return (404, null);
            }

            var folder = new Folder { Name = name, ParentId = parentId };
            folders.Add(folder);
            return (201, Json(folder));
        }

        private (int, JToken) UpdateFolder(Folder folder, string name, string parentId)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return (400, null);
            }

            var parent = parentId == null ? null : folders.FirstOrDefault(f => f.Id == parentId);
            if (parentId != null && parent == null)
            {
                return (404, null);
            }

            // A folder cannot move into itself or below itself.
            if (parent != null && Lineage(parent).Contains(folder))
            {
                return (400, null);
            }

            folder.Name = name;
            folder.ParentId = parentId;
            return (200, Json(folder));
        }

        private (int, JToken) DeleteFolder(Folder folder)
        {
            // The caller empties a folder of devices, agents and sub-folders before deleting it.
            if (devices.Any(d => d.FolderId == folder.Id) || agents.Any(a => a.FolderId == folder.Id) || folders.Any(f => f.ParentId == folder.Id))
            {
                return (409, null);
            }

            folders.Remove(folder);
            return (204, null);
        }

        private (int, JToken) Invite(Folder folder, string email, List<string> roleIds)
        {
            if (string.IsNullOrWhiteSpace(email) || !email.Contains("@") || roleIds == null || roleIds.Any(r => r == null || !RoleNames.ContainsKey(r)))
            {
                return (400, null);
            }

            var user = users.FirstOrDefault(u => string.Equals(u.Email, email, StringComparison.OrdinalIgnoreCase));
            if (user == null)
            {
                user = new User { Email = email, Pending = true };
                users.Add(user);
            }

            folder.Access[user.Hid] = roleIds;
            return (201, Json(user));
        }

        private (int, JToken) RemoveInvitation(string hid)
        {
            var user = users.FirstOrDefault(u => u.Hid == hid && u.Pending);
            if (user == null)
            {
                return (404, null);
            }

            users.Remove(user);
            folders.ForEach(f => f.Access.Remove(hid));
            return (204, null);
        }

        private (int, JToken) AddDevice(string serial, string name, string agentId, string folderId)
        {
            if (string.IsNullOrWhiteSpace(serial) || string.IsNullOrWhiteSpace(name))
            {
                return (400, null);
            }

            if (agents.All(a => a.Id != agentId) || folders.All(f => f.Id != folderId))
            {
                return (404, null);
            }

            if (devices.Any(d => string.Equals(d.SerialNumber, serial, StringComparison.OrdinalIgnoreCase)))
            {
                return (409, null);
            }

            var device = new Device { SerialNumber = serial, Name = name, AgentId = agentId, FolderId = folderId };
            devices.Add(device);
            return (202, Json(device));
        }

        private (int, JToken) UpdateDevice(Device device, string name, string folderId)
        {
            if (folderId != null && folders.All(f => f.Id != folderId))
            {
                return (404, null);
            }

            device.FolderId = folderId ?? device.FolderId;
            // An empty or missing name keeps the device's name: the call then only moves it.
            device.Name = string.IsNullOrEmpty(name) ? device.Name : name;
            return (200, Json(device));
        }

        private (int, JToken) ClaimAgent(string token, string folderId)
        {
            if (string.IsNullOrWhiteSpace(token))
            {
                return (400, null);
            }

            if (folders.All(f => f.Id != folderId))
            {
                return (404, null);
            }

            if (agents.Any(a => a.Token == token))
            {
                return (409, null);
            }

            var agent = new Agent { Token = token, Name = "Agent-" + token, FolderId = folderId };
            agents.Add(agent);
            return (202, new JObject { ["id"] = agent.Id, ["name"] = agent.Name });
        }

        private static (int, JToken) SetDefaultCredentials(Agent agent, string userName, string password)
        {
            if (agent == null)
            {
                return (404, null);
            }

            if (string.IsNullOrWhiteSpace(userName) || string.IsNullOrWhiteSpace(password))
            {
                return (400, null);
            }

            agent.DefaultCredentials = new NetworkCredential(userName, password);
            return (202, null);
        }

        private (int, JToken) RemoveAgent(Agent agent)
        {
            if (agent == null)
            {
                return (404, null);
            }

            // Devices reach the cloud through their agent, so they go first.
            if (devices.Any(d => d.AgentId == agent.Id))
            {
                return (409, null);
            }

            agents.Remove(agent);
            return (202, null);
        }

        private (int, JToken) SetDeviceCredentials(Agent agent, string mac, string userName, string password)
        {
            if (agent == null)
            {
                return (404, null);
            }

            if (userName == null || password == null)
            {
                return (400, null);
            }

            // The agent can only log in to a device it manages; a device's serial number is its MAC address.
            var device = devices.FirstOrDefault(d => d.AgentId == agent.Id && NormalizeMac(d.SerialNumber) == NormalizeMac(mac));
            if (device != null)
            {
                device.Credentials = new NetworkCredential(userName, password);
            }

            return (200, new JObject { ["credentialsWork"] = device != null && userName.Length > 0 });
        }

        private IEnumerable<User> Collaborators() =>
            users.Where(u => u != self && folders.Any(f => f.Access.ContainsKey(u.Hid)));

        private IEnumerable<Folder> Lineage(Folder folder)
        {
            for (var f = folder; f != null; f = folders.FirstOrDefault(x => x.Id == f.ParentId))
            {
                yield return f;
            }
        }

        private bool IsBelow(Folder folder, string ancestorId) =>
            ancestorId == null || Lineage(folder).Skip(1).Any(f => f.Id == ancestorId);

        private static string NormalizeMac(string mac) => mac.Replace(":", string.Empty).Replace("-", string.Empty).ToUpperInvariant();

        private static string NewId() => Guid.NewGuid().ToString();

        private static JToken Get(JObject o, string key) => o.GetValue(key, StringComparison.OrdinalIgnoreCase);

        private static string Text(JObject o, string key) => (string)Get(o, key);

        private static string RefId(JObject o, string key) => Get(o, key) is JObject r ? Text(r, "id") : null;

        private static JObject Ref(string id) => id == null ? null : new JObject { ["id"] = id };

        private static JObject Json(Folder f) => new JObject { ["id"] = f.Id, ["name"] = f.Name, ["parent"] = Ref(f.ParentId) };

        private static JObject Json(User u, IEnumerable<string> roleIds = null)
        {
            var json = new JObject { ["hid"] = u.Hid, ["email"] = u.Email, ["firstName"] = u.FirstName, ["lastName"] = u.LastName, ["isPending"] = u.Pending };
            if (roleIds != null)
            {
                json["roles"] = new JArray(roleIds.Select(r => new JObject { ["id"] = r, ["name"] = RoleNames[r] }));
            }

            return json;
        }

        private static JObject Json(Device d) => new JObject
        {
            ["id"] = d.Id, ["serialNumber"] = d.SerialNumber, ["name"] = d.Name,
            ["communicationAgent"] = Ref(d.AgentId), ["folder"] = Ref(d.FolderId),
        };

        private static JObject Json(Device d, KeyValuePair<string, string> topic) =>
            new JObject { ["device"] = Ref(d.Id), ["id"] = topic.Key, ["topic"] = topic.Value };

        private sealed class User
        {
            public string Hid { get; } = NewId();

            public string Email { get; set; }

            public string FirstName { get; set; }

            public string LastName { get; set; }

            public bool Pending { get; set; }
        }

        private sealed class Folder
        {
            public string Id { get; } = NewId();

            public string Name { get; set; }

            public string ParentId { get; set; }

            public List<string> RoleIds { get; } = new List<string>();

            // Users with access by hid, with the role ids they were given.
            public Dictionary<string, List<string>> Access { get; } = new Dictionary<string, List<string>>();
        }

        private sealed class Device
        {
            public string Id { get; } = NewId();

            public string SerialNumber { get; set; }

            public string Name { get; set; }

            public string AgentId { get; set; }

            public string FolderId { get; set; }

            public NetworkCredential Credentials { get; set; }

            // Event topics by topic id.
            public List<KeyValuePair<string, string>> Topics { get; } = new List<KeyValuePair<string, string>>();
        }

        private sealed class Agent
        {
            public string Id { get; } = NewId();

            public string Token { get; set; }

            public string Name { get; set; }

            public string FolderId { get; set; }

            public NetworkCredential DefaultCredentials { get; set; }
        }
    }
}
