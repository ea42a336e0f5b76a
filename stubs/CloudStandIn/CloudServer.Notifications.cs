// Stand-in for the maker's web services that hand out salts and run push notifications: a fresh
// random salt per request, the notification host (this server), devices registered as
// notification senders and their event subscriptions, kept in memory. Registering or subscribing
// without a bearer token is refused with 401; subscribing for an unregistered device with 404.
namespace CloudStandIn
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Security.Cryptography;
    using Newtonsoft.Json.Linq;

    public sealed partial class CloudServer
    {
        private readonly Dictionary<string, JObject> notifyingDevices = new Dictionary<string, JObject>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The registered notification senders by serial number, with their subscribed events.</summary>
        public IReadOnlyDictionary<string, JObject> NotifyingDevices
        {
            get { lock (sync) { return notifyingDevices.ToDictionary(d => d.Key, d => (JObject)d.Value.DeepClone()); } }
        }

        private (int, JToken) Notifications(string method, string[] p, string authorization, JObject body)
        {
            switch (method + " " + string.Join("/", p.Select((s, i) => i == 2 ? "*" : s)))
            {
                case "GET salt":
                    var bytes = new byte[32];
                    using (var random = RandomNumberGenerator.Create())
                    {
                        random.GetBytes(bytes);
                    }

                    return (200, new JObject { ["salt"] = Convert.ToBase64String(bytes) });
                case "GET notifications/host":
                    return (200, new JObject { ["host"] = new Uri(BaseAddress).Authority });
            }

            if (string.IsNullOrWhiteSpace(authorization) || authorization.Trim() == "Bearer")
            {
                return (401, null);
            }

            switch (method + " " + string.Join("/", p.Select((s, i) => i == 2 ? "*" : s)))
            {
                case "POST notifications/devices":
                    var serial = (string)body["SerialNumber"];
                    if (string.IsNullOrWhiteSpace(serial) || string.IsNullOrWhiteSpace((string)body["Secret"]) || string.IsNullOrWhiteSpace((string)body["NsKeyHash"]))
                    {
                        return (400, null);
                    }

                    body["Subscriptions"] = new JArray();
                    notifyingDevices[serial] = body;
                    return (201, null);
                case "POST notifications/devices/*/subscriptions":
                    if (!notifyingDevices.TryGetValue(p[2], out var device))
                    {
                        return (404, null);
                    }

                    var subscriptions = (JArray)device["Subscriptions"];
                    foreach (var name in body["EventNames"].Values<string>().Where(n => !subscriptions.Values<string>().Contains(n)))
                    {
                        subscriptions.Add(name);
                    }

                    return (200, null);
                default:
                    return (404, null);
            }
        }
    }
}
