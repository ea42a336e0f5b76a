// Stand-in for the maker's Axis.Vapix network-settings API: one address of an interface.
namespace Axis.Vapix.NetworkSettings.Responses
{
    using Axis.Vapix.NetworkSettings.Types;

    public class IpAddressDto
    {
        public IpAddressDto(string address, int prefixLength, IpAddressOriginType origin)
        {
            Address = address;
            PrefixLength = prefixLength;
            Origin = origin;
        }

        public string Address { get; }

        public int PrefixLength { get; }

        public IpAddressOriginType Origin { get; }
    }
}
