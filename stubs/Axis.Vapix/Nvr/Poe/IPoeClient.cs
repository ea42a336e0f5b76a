// Stand-in for the maker's Axis.Vapix recorder PoE API.
namespace Axis.Vapix.Nvr.Poe
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    public interface IPoeClient
    {
        Task<IEnumerable<PortStatus>> GetPortStatusListAsync(VapixDevice device, CancellationToken ct);

        Task SetPortModeAsync(VapixDevice device, uint port, bool mode, CancellationToken ct);
    }
}
