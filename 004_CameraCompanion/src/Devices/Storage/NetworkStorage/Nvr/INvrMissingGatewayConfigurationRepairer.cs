/*
 * Checks a camera for a missing gateway configuration and repairs it. Both return a bool, and only
 * the repair takes a cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr
{
    public interface INvrMissingGatewayConfigurationRepairer
    {
        Task<bool> MissingGatewayConfigurationAsync(Camera camera);
        Task<bool> RepairMissingGatewayConfigurationAsync(Camera camera, CancellationToken ct);
    }
}
