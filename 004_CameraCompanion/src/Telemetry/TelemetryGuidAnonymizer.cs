using System;
using System.Linq;
using System.Security.Cryptography;
using CameraCompanion.Sites;
using Common.Telemetry;

namespace CameraCompanion.Telemetry
{
    /// <summary>
    /// Turns the site's id into an id for telemetry that stays the same for the site but does not
    /// give its real id away: a GUID made of the SHA-256 hash of the id.
    /// </summary>
    internal static class TelemetryGuidAnonymizer
    {
        public static AnonymousId GenerateSiteId(Site site)
        {
            if (site == null)
            {
                return new AnonymousId(null);
            }

            using (var sha = SHA256.Create())
            {
                return new AnonymousId(new Guid(sha.ComputeHash(site.Id.ToByteArray()).Take(16).ToArray()).ToString());
            }
        }
    }
}
