using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Common.Service;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage.Installation.Gateway
{
    /// <summary>
    /// Reads and extends the list of devices the recorder's gateway forwards to.
    /// </summary>
    public interface INvrGatewayConfigurationService
    {
        Task<ClientResponse<IReadOnlyList<GatewayDevice>>> GetConfiguredDevicesAsync(Device nvrDevice, CancellationToken ct);

        Task<GatewayConfigurationResult> AddDevicesAsync(Device nvrDevice, IEnumerable<string> serialNumbers, CancellationToken ct);
    }
}
