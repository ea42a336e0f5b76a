/*
 * Fetches an NVR's capabilities asynchronously, either for a Device or from separate connection
 * details.
 */
namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private
{
    using CameraCompanion.Devices.DeviceConnection;

    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;

    internal interface INvrCapabilitiesClient
    {
        Task<NvrCapabilities> GetCapabilitiesAsync(Device device, CancellationToken ct);

        /// <summary>
        /// Overload for when only connection info and network credentials are at hand instead of a
        /// Device.
        /// </summary>
        Task<NvrCapabilities> GetCapabilitiesAsync(
            ConnectionInfo connectionInfo,
            NetworkCredential credentials,
            CancellationToken ct);
    }
}
