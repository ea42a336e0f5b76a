// Stand-in for the maker's cloud site service (the REST host the program's web-service setting
// names): the account's sites with their devices and certificates, kept in memory. Each write
// raises the site's version by one; a name taken by another site is refused with 409; a request
// without a bearer token that the sign-in stand-in issued with 401.
namespace CloudStandIn
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Axis.Web.OAuth;
    using Newtonsoft.Json.Linq;

    public sealed partial class CloudServer
    {
        private readonly List<JObject> sites = new List<JObject>();

        private (int, JToken) Sites(string method, string[] p, string authorization, JObject body)
        {
            if (authorization == null || !authorization.StartsWith("Bearer ") || SignInTokens.Read("access", authorization.Substring(7).Trim()) == null)
            {
                return (401, null);
            }

            var site = p.Length > 1 ? sites.FirstOrDefault(s => (string)s["Id"] == p[1]) : null;
            if (p.Length > 2 || (p.Length == 2 && site == null))
            {
                return (404, null);
            }

            switch (method + (p.Length == 1 ? " sites" : " sites/*"))
            {
                case "GET sites":
                    return (200, new JArray(sites));
                case "POST sites":
                    if (NameTaken(body, null))
                    {
                        return (409, null);
                    }

                    body["Id"] = Guid.NewGuid().ToString();
                    body["Version"] = 1;
                    body["CreatedDate"] = DateTime.UtcNow;
                    sites.Add(body);
                    return (201, body);
                case "GET sites/*":
                    return (200, site);
                case "PUT sites/*":
                    if (NameTaken(body, site))
                    {
                        return (409, null);
                    }

                    body["Id"] = site["Id"];
                    body["CreatedDate"] = site["CreatedDate"];
                    body["Version"] = (long)site["Version"] + 1;
                    sites[sites.IndexOf(site)] = body;
                    return (200, new JObject { ["version"] = body["Version"] });
                case "DELETE sites/*":
                    sites.Remove(site);
                    return (204, null);
                default:
                    return (405, null);
            }
        }

        private bool NameTaken(JObject body, JObject except)
        {
            var name = (string)body["Name"];
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentException("A site needs a name.");
            }

            return sites.Any(s => s != except && string.Equals((string)s["Name"], name, StringComparison.OrdinalIgnoreCase));
        }
    }
}
