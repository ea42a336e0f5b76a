// Stand-in for the maker's Axis.Vapix library: resolves a device host name to an IP address text.
using System.Threading.Tasks;

namespace Axis.Vapix.Common.Net
{
    public interface IDnsAddressResolver
    {
        Task<string> ResolveIPAddressAsync(string hostName);
    }
}
