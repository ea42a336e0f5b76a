// Stand-in for the door station's notifier add-on (drstn_notifier): while the add-on runs on a simulated device, the
// device answers its JSON CGI /local/drstn_notifier/drstn_notifier.cgi (HTTP and HTTPS ports) for administrators; without
// it nothing answers there. A call is {"apiVersion","context","method","parameters"}; "configure" keeps the salt, the
// notification service node and the optional proxy it is given on the device and answers the add-on's secret (made
// once, when first configured), its key hash (SHA-256 of the salt and the secret, base64) and the event types the door
// station sends (call state and its change). Any other call is answered with an "error" object and no "data".
namespace Axis.Vapix.Simulation
{
    using System;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Text;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public partial class SimulatedDevice
    {
        /// <summary>The parameters the notifier add-on was last configured with (salt, notificationServiceNode, proxy), or null.</summary>
        public JObject NotifierConfiguration { get; set; }

        /// <summary>The notifier add-on's secret, made when it is first configured.</summary>
        public string NotifierSecret { get; set; }
    }

    internal static class SimulatedDoorStationNotifier
    {
        private const string Topics = "[http://www.axis.com/2009/event/topics]:";

        [SimulatedHttpRoute("/local/drstn_notifier/drstn_notifier.cgi")]
        private static SimulatedHttpResponse Notifier(SimulatedDevice device, SimulatedHttpRequest request)
        {
            lock (device.Applications)
            {
                if (!device.Applications.Any(a => a.Name == "drstn_notifier" && a.Running))
                {
                    return new SimulatedHttpResponse(404, "Not found");
                }
            }

            var refusal = SimulatedHttpResponse.Refusal(device, request, UserGroup.Admin);
            if (refusal != null)
            {
                return refusal;
            }

            JObject call;
            try
            {
                call = JObject.Parse(request.Body);
            }
            catch (JsonReaderException)
            {
                return Answer(null, "error", new JObject { ["code"] = 1, ["message"] = "Invalid JSON." });
            }

            var parameters = call["parameters"] as JObject;
            if ((string)call["method"] != "configure")
            {
                return Answer(call, "error", new JObject { ["code"] = 2, ["message"] = $"Unknown method {call["method"]}." });
            }

            if (string.IsNullOrWhiteSpace((string)parameters?["salt"]) || string.IsNullOrWhiteSpace((string)parameters["notificationServiceNode"]))
            {
                return Answer(call, "error", new JObject { ["code"] = 3, ["message"] = "The salt and notificationServiceNode are required." });
            }

            string secret;
            lock (device.Applications)
            {
                device.NotifierConfiguration = (JObject)parameters.DeepClone();
                if (device.NotifierSecret == null)
                {
                    var bytes = new byte[32];
                    using (var random = RandomNumberGenerator.Create())
                    {
                        random.GetBytes(bytes);
                    }

                    device.NotifierSecret = Convert.ToBase64String(bytes);
                }

                secret = device.NotifierSecret;
            }

            string hash;
            using (var sha = SHA256.Create())
            {
                hash = Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes((string)parameters["salt"] + secret)));
            }

            return Answer(call, "data", new JObject
            {
                ["nsKeyHash"] = hash,
                ["secret"] = secret,
                ["eventTypes"] = new JArray(Topics + "Call/State", Topics + "Call/StateChange"),
            });
        }

        private static SimulatedHttpResponse Answer(JObject call, string name, JObject content)
            => SimulatedHttpResponse.Json(new JObject
            {
                ["apiVersion"] = call?["apiVersion"] ?? "1.0",
                ["context"] = call?["context"],
                ["method"] = call?["method"],
                [name] = content,
            }.ToString());
    }
}
