/*
 * Gets and sets a camera's VmdLiteConfiguration, and can add a default configuration when none is
 * present. Every call takes the camera and a cancellation token.
 */
using CameraCompanion.Cameras;
using CameraCompanion.Recordings.MotionDetection.Private.VmdLite;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Recordings.MotionDetection.VmdLite
{
    internal interface IVmdLiteClientWrapper
    {
        Task AddDefaultConfigurationIfMissingAsync(Camera camera, CancellationToken ct);

        Task<VmdLiteConfiguration> GetConfigurationAsync(Camera camera, CancellationToken ct);

        Task SetConfigurationAsync(Camera camera, VmdLiteConfiguration configuration, CancellationToken ct);
    }
}
