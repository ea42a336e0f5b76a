// Stand-in for the maker's Axis.Vapix recorder API: reads, enables and disables a recorder's IPv6.
namespace Axis.Vapix.Nvr.Ipv6
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    public interface IIpv6Client
    {
        Task<NvrIpv6Info> GetIpv6InfoAsync(VapixDevice device, CancellationToken ct, TimeSpan? callTimeout = null);

        Task<bool> EnableIpv6Async(VapixDevice device, CancellationToken ct);

        Task<bool> DisableIpv6Async(VapixDevice device, CancellationToken ct);
    }
}
