/*
 * Vmd1 motion detection access on cameras at two levels. One level reads and writes a single
 * MotionDetectionWindow, either the default one or one that is supplied. The other gets and sets
 * the whole Vmd1Configuration. Every call is asynchronous and takes a cancellation token.
 */
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using CameraCompanion.Recordings.MotionDetection.Private.Vmd1;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Recordings.MotionDetection.Vmd1
{
    internal interface IMotionDetectionService
    {
        Task<MotionDetectionWindow> GetDefaultMotionDetectionWindowAsync(VapixCamera device, CancellationToken ct);
        Task<MotionDetectionWindow> GetOrAddDefaultMotionDetectionWindowAsync(VapixCamera device, CancellationToken ct);
        Task SetMotionDetectionWindowAsync(Device device, MotionDetectionWindow motionDetectionWindow, CancellationToken ct);

        Task<Vmd1Configuration> GetVmdConfigurationAsync(Camera camera, CancellationToken ct);
        Task SetVmdConfigurationAsync(Camera camera, Vmd1Configuration settings, CancellationToken ct);
    }
}
