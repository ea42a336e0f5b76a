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

        /// <summary>An id for telemetry made of the SHA-256 hash of the given value (e.g. a serial number).</summary>
        public static AnonymousId GenerateId(string value)
        {
            if (value == null)
            {
                return new AnonymousId(null);
            }

            using (var sha = SHA256.Create())
            {
                return new AnonymousId(new Guid(sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(value)).Take(16).ToArray()).ToString());
            }
        }

        /// <summary>A camera's id is made of its serial number and video source, so each source counts as a camera.</summary>
        public static AnonymousId GenerateCameraId(string serialNumber, uint videoSourceIndex)
            => serialNumber == null ? new AnonymousId(null) : GenerateId(serialNumber + ":" + videoSourceIndex);
    }
}
