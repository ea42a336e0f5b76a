// Stand-in for the maker's Axis.Vapix network-settings API: the DNS resolver settings to write.
namespace Axis.Vapix.NetworkSettings.Parameters
{
    using System.Collections.Generic;

    public class SetResolverConfigurationParameters
    {
        public SetResolverConfigurationParameters(bool useDhcpResolverInfo, IEnumerable<string> staticNameServers = null, IEnumerable<string> staticSearchDomains = null)
        {
            UseDhcpResolverInfo = useDhcpResolverInfo;
            StaticNameServers = new List<string>(staticNameServers ?? new string[0]);
            StaticSearchDomains = new List<string>(staticSearchDomains ?? new string[0]);
        }

        public bool UseDhcpResolverInfo { get; }

        public IReadOnlyList<string> StaticNameServers { get; }

        public IReadOnlyList<string> StaticSearchDomains { get; }
    }
}
