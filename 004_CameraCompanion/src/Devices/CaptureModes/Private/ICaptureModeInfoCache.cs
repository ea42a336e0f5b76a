/*
 * Declares an async lookup of capture mode information for a camera id.
 */
using System.Threading.Tasks;
using CameraCompanion.Cameras;

namespace CameraCompanion.Devices.CaptureModes.Private
{
    internal interface ICaptureModeInfoCache
    {
        Task<CaptureModeInfo> GetCaptureModeInfoAsync(CameraCompanion.Cameras.CameraId cameraId);
    }
}
