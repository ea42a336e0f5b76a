// Stand-in for the maker's Axis.Vapix recorder API: the recorder's IPv6 status and address.
namespace Axis.Vapix.Nvr.Ipv6
{
    public class NvrIpv6Info
    {
        public NvrIpv6Info(NvrIpv6Status ipv6Status, string ipv6Address)
        {
            Ipv6Status = ipv6Status;
            Ipv6Address = ipv6Address;
        }

        public NvrIpv6Status Ipv6Status { get; }

        /// <summary>Empty when IPv6 is off.</summary>
        public string Ipv6Address { get; }
    }
}
