using Axis.Core.DependencyInjection;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Discovery
{
    /// <summary>
    /// The members of <see cref="CameraCompanion.Devices.Discovery.Private.NvrIpv6AddressCache"/> that its callers use.
    /// </summary>
    public interface INvrIpv6AddressCache : INvrAddressCacheBase
    {
        Task<string> GetIpv6AddressAsync(string ipv4Address);
    }
}
