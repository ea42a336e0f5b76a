/*
 * Holds one entry of the authority section of a response, with its record data read as a domain
 * name. The entries are parsed so the reader moves past them, but RecordResolver does not read
 * them.
 */
namespace CameraCompanion.Sites.InternetSites.Private.Srv.Private
{
    internal class Authority
    {
        public Authority(string domain, int authorityType, int authorityClass, uint ttl, int responseLength, string targetDomain)
        {
            Domain = domain;
            AuthorityType = authorityType;
            AuthorityClass = authorityClass;
            TTL = ttl;
            ResponseLength = responseLength;
            TargetDomain = targetDomain;
        }

        public string Domain { get; }

        public int AuthorityType { get; }

        public int AuthorityClass { get; }

        public uint TTL { get; }

        public int ResponseLength { get; }

        public string TargetDomain { get; }
    }
}
