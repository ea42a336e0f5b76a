/*
 * Holds one entry from the additional section of an SRV response. RecordResolver picks the entry
 * whose Domain equals the answer's target and takes its address.
 */
using System.Net;

namespace CameraCompanion.Sites.InternetSites.Private.Srv.Private
{
    internal class Additional
    {
        public Additional(string domain, int authorityType, int authorityClass, uint ttl, int responseLength, IPAddress address)
        {
            Domain = domain;
            AuthorityType = authorityType;
            AuthorityClass = authorityClass;
            TTL = ttl;
            ResponseLength = responseLength;
            Address = address;
        }

        public string Domain { get; }

        public int AuthorityType { get; }

        public int AuthorityClass { get; }

        public uint TTL { get; }

        public int ResponseLength { get; }

        /// <summary>
        /// Always built from exactly four data bytes, so this is an IPv4 address.
        /// </summary>
        public IPAddress Address { get; }
    }
}
