/*
 * Provides PTZ capabilities keyed by CameraId, asynchronously and without a cancellation
 * parameter.
 */
using System.Threading.Tasks;
using Axis.Vapix.Ptz;
using CameraCompanion.Cameras;

namespace CameraCompanion.Devices.Ptz
{
    public interface IPtzCapabilitiesCache
    {
        Task<PtzCapabilities> GetPtzCapabilitiesAsync(CameraId cameraId);
    }
}
