// Stand-in for the maker's Axis.Vapix recorder API: reads the recorder's IPv4 configuration.
namespace Axis.Vapix.Nvr.Ipv4
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    public interface IIpv4Client
    {
        Task<Ipv4Configuration> GetIpv4ConfigurationAsync(VapixDevice device, CancellationToken ct, TimeSpan? timeout = null);
    }
}
