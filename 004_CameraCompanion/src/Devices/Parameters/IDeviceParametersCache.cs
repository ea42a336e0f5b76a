/*
 * Declares a camera parameter cache refreshed from a Camera and read asynchronously by CameraId.
 */
using CameraCompanion.Cameras;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Parameters
{
    public interface IDeviceParametersCache
    {
        void Refresh(Camera camera);
        Task<CachedParameters> GetParametersAsync(CameraId cameraId);
    }
}
