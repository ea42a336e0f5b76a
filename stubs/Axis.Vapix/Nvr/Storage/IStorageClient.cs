// Stand-in for the maker's Axis.Vapix recorder storage API: storage devices and shares on a recorder.
namespace Axis.Vapix.Nvr.Storage
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    public interface IStorageClient
    {
        Task<NvrDeviceResult> CreateStorageDeviceAsync(VapixDevice device, string serial, string description, CancellationToken ct);

        Task<NvrDeviceResult> CreateTunnelDeviceAsync(VapixDevice device, string serial, string description, string userName, string password, string address, CancellationToken ct);

        Task<NvrDeviceResult> UpdateTunnelDeviceAsync(VapixDevice device, string serial, string description = null, string userName = null, string password = null, string address = null, CancellationToken ct = default);

        Task<NvrDeviceResult> DeleteStorageDeviceAsync(VapixDevice device, string serial, CancellationToken ct);

        Task<IEnumerable<NvrStorageDevice>> ListStorageDevicesAsync(VapixDevice device, CancellationToken ct);

        Task<NvrNetworkShare> AddShareAsync(VapixDevice device, string serial, string description, string password, int quota, CancellationToken ct);

        Task<bool> RemoveShareAsync(VapixDevice device, string serial, CancellationToken ct);

        Task<bool> UpdateShareAsync(VapixDevice device, string serial, CancellationToken ct, int quota, string description = null, string userName = null, string password = null);

        Task<IEnumerable<NvrListedNetworkShare>> ListSharesAsync(VapixDevice device, CancellationToken ct);
    }
}
