using Axis.Core.DependencyInjection;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Discovery
{
    /// <summary>
    /// The members of <see cref="CameraCompanion.Devices.Discovery.Private.NvrIpv4AddressCache"/> that its callers use.
    /// </summary>
    public interface INvrIpv4AddressCache : INvrAddressCacheBase
    {
        Task<string> GetIpv4AddressAsync(string ipv6Address);
    }
}
