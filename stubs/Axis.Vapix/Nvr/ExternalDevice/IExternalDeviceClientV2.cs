// Stand-in for the maker's Axis.Vapix recorder external device API (version 2): cameras a recorder records from.
namespace Axis.Vapix.Nvr.ExternalDevice
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    public partial interface IExternalDeviceClientV2
    {
        Task CreateDeviceAsync(VapixDevice device, CreateExternalDeviceRequest request, CancellationToken ct);

        Task UpdateDeviceAsync(VapixDevice device, UpdateExternalDeviceRequest request, CancellationToken ct);

        Task DeleteDeviceAsync(VapixDevice device, string id, CancellationToken ct);

        Task<IEnumerable<ListedExternalDevice>> ListDevicesAsync(VapixDevice device, CancellationToken ct);
    }
}
