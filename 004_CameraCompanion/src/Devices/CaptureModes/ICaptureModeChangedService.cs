/*
 * Declares the last selected capture mode and an async check of whether a camera's capture mode
 * has changed.
 */
using System.Threading.Tasks;
using CameraCompanion.Cameras;

namespace CameraCompanion.Devices.CaptureModes
{
    internal interface ICaptureModeChangedService
    {
        CaptureMode LastSelectedCaptureMode { get; }
        Task<bool> HasCaptureModeChangedAsync(CameraId cameraId);
    }
}
