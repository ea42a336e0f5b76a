/*
 * Reads and writes a camera's VmdLiteConfiguration and offers a call named for adding a default
 * configuration when one is missing. Every call is asynchronous and cancellable.
 */
using CameraCompanion.Cameras;
using CameraCompanion.Recordings.MotionDetection.Private.VmdLite;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Recordings.MotionDetection.VmdLite
{
    internal interface IVmdLiteConfigurationService
    {
        Task AddDefaultConfigurationIfMissingAsync(Camera camera, CancellationToken ct);
        Task<VmdLiteConfiguration> GetConfigurationAsync(Camera camera, CancellationToken ct);
        Task SetConfigurationAsync(Camera camera, VmdLiteConfiguration configuration, CancellationToken ct);
    }
}
