/*
 * Declares asynchronous lookup of gateway devices by NVR serial. The list comes wrapped in a
 * ClientResponse rather than bare.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CameraCompanion.Common.Service;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage.Installation.Gateway;

namespace CameraCompanion.Configuration.Caching.Nvr
{
    public interface INvrGatewayDevicesCache
    {
        Task<ClientResponse<IReadOnlyList<GatewayDevice>>> GetAsync(string serial);
    }
}
