/*
 * Declares the operation that records a newly selected capture mode.
 */
using CameraCompanion.Cameras;

namespace CameraCompanion.Devices.CaptureModes.Private
{
    internal interface ISelectedCaptureModeSetter
    {
        void SetSelectedCaptureMode(CaptureMode captureMode);
    }
}
