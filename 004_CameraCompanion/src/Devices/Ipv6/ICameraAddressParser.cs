using Axis.Core.Contracts;
using Axis.Vapix.Parameters;
using System.Collections.Specialized;
using System.Linq;

namespace CameraCompanion.Devices.Ipv6
{
    /// <summary>
    /// The members of <see cref="CameraCompanion.Devices.Ipv6.Private.CameraAddressParser"/> that its callers use.
    /// </summary>
    public interface ICameraAddressParser
    {
        string ParseIpv6Address(string ipv4Address, NameValueCollection response);

        string ParseSubnetMask(string ipv4Address, NameValueCollection response);
    }
}
