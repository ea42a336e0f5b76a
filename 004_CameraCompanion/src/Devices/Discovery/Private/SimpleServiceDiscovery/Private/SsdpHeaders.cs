/*
 * Defines the header names used to build and read SSDP packets, plus the headers a search response
 * must carry to be usable.
 */
namespace CameraCompanion.Devices.Discovery.Private.SimpleServiceDiscovery.Private
{
    using System.Collections.Generic;

    /// <summary>
    /// Http headers used in the search packet, at least according to UPnP 1.0 spec.
    /// </summary>
    static class SsdpHeaders
    {
        /// <summary>
        /// Names are uppercase because the packet indexer stores keys uppercased. HasAllHeaders
        /// looks keys up without uppercasing, so required names must already be uppercase.
        /// </summary>
        internal const string Location = "LOCATION";
        internal const string CacheControl = "CACHE-CONTROL";
        internal const string Date = "DATE";
        internal const string Extension = "EXT";
        internal const string ServerNameAndVersion = "SERVER";
        internal const string UniqueServiceName = "USN";
        internal const string Host = "HOST";
        internal const string MandatoryExtension = "MAN";
        internal const string MaxResponseTime = "MX";
        internal const string SearchTarget = "ST";
        internal const string NotificationTarget = "NT";
        /// <summary>
        /// The double quotes are part of the value sent in the MAN header.
        /// </summary>
        internal const string SsdpDiscoverExtension = "\"ssdp:discover\"";
        /// <summary>
        /// Location is the only header required in a response.
        /// </summary>
        internal static IEnumerable<string> RequiredResponsePacketHeader => RequiredResponsePacketHeaders;

        private static readonly IEnumerable<string> RequiredResponsePacketHeaders = new[]
        {
            Location
        };
    }
}
