/*
 * Creates a CancellationTokenSource keyed by a device serial number or by a camera id.
 */
using System.Threading;
using CameraCompanion.Cameras;

namespace CameraCompanion.Devices.CollectionChanges
{
    public interface IRemovingCancellationProvider
    {
        CancellationTokenSource Create(string serialNumber);

        CancellationTokenSource Create(CameraId cameraId);
    }
}
