/*
 * Declares an async, cancellable operation that sets a given capture mode on the camera with the
 * given id.
 */
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;

namespace CameraCompanion.Devices.CaptureModes
{
    internal interface ICaptureModeSetter
    {
        Task SetCaptureModeAsync(CameraCompanion.Cameras.CameraId cameraId, CaptureMode captureMode, CancellationToken ct);
    }
}
