// Stand-in for the maker's Axis.Vapix parameter names: one network interface's entries under Network.eth<n>.
namespace Axis.Vapix.Parameters
{
    public class EthGroup
    {
        private readonly string name;

        public EthGroup(string name)
        {
            this.name = name;
            IPv6 = new EthIPv6Group(name + ".IPv6");
        }

        public string IPAddress => name + ".IPAddress";

        public string SubnetMask => name + ".SubnetMask";

        public EthIPv6Group IPv6 { get; }
    }

    public class EthIPv6Group
    {
        private readonly string name;

        public EthIPv6Group(string name)
        {
            this.name = name;
        }

        public string IPAddresses => name + ".IPAddresses";
    }
}
