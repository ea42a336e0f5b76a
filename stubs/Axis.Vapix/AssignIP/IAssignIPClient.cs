// Stand-in for the maker's Axis.Vapix device API: the client that sets how a device gets its IPv4 address.
namespace Axis.Vapix.AssignIP
{
    using System.Threading;
    using System.Threading.Tasks;

    public interface IAssignIPClient
    {
        Task EnableDhcpAsync(VapixDevice device, CancellationToken ct);

        Task SetStaticIpAsync(VapixDevice device, string address, string subnetMask, string defaultRouter, CancellationToken ct);
    }
}
