// Stand-in for the maker's Axis.Vapix network share API: the share requests of a device.
namespace Axis.Vapix.Shares
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    public interface IShareClient
    {
        Task<NetworkShareTestResult> TestNetworkStorageAsync(VapixDevice device, string niceName, string address, string shareName, string userName, string password, CancellationToken ct);

        Task<string> AddNetworkShareAsync(VapixDevice device, string niceName, string address, string shareName, string userName, string password, CancellationToken ct);

        Task<string> ModifyNetworkShareAsync(VapixDevice device, string shareId, string niceName, string address, string shareName, string userName, string password, CancellationToken ct);

        Task<string> RemoveNetworkShareAsync(VapixDevice device, string shareId, CancellationToken ct);

        Task<string> BindNetworkShareAsync(VapixDevice device, string shareId, CancellationToken ct, bool autoMount = false);

        Task UnbindNetworkShareAsync(VapixDevice device, string shareId, CancellationToken ct);

        Task<IEnumerable<NetworkShare>> ListNetworkSharesAsync(VapixDevice device, CancellationToken ct);
    }
}
