// Stand-in for the maker's Axis.Vapix notification service API: unregistering a device from it.
namespace Axis.Vapix.AxisNS
{
    using System.Threading;
    using System.Threading.Tasks;

    public interface IAxisNSClient
    {
        Task UnregisterAsync(VapixDevice device, CancellationToken ct);
    }
}
