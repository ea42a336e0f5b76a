// Stand-in for the maker's Axis.Vapix recorder API: the recorder's IPv4 configuration.
namespace Axis.Vapix.Nvr.Ipv4
{
    public class Ipv4Configuration
    {
        public Ipv4Configuration(string address, string subnetMask, bool dhcpEnabled)
        {
            Address = address;
            SubnetMask = subnetMask;
            DhcpEnabled = dhcpEnabled;
        }

        public string Address { get; }

        public string SubnetMask { get; }

        public bool DhcpEnabled { get; }
    }
}
