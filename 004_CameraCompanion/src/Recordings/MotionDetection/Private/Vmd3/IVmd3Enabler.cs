/*
 * Asynchronous, cancellable step that enables Vmd3 on every video source of a device and returns a
 * CameraApplicationStatus.
 */
using CameraCompanion.Devices;
using CameraCompanion.Devices.Applications;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd3
{
    internal interface IVmd3Enabler
    {
        Task<CameraApplicationStatus> EnableVmd3OnAllSourcesAsync(Device device, CancellationToken ct);
    }
}
