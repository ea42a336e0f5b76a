using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;

namespace CameraCompanion.Media.Audio.Configuration
{
    /// <summary>
    /// Service responsible for retrieving or changing the audio configuration on a device.
    /// </summary>
    public interface IAudioConfigurationService
    {
        /// <summary>
        /// A task that asynchronously yields the AudioInput.I<channel>.Enable parameter of the camera with the specified <paramref name="cameraId"/>.
        /// </summary>
        /// <param name="cameraId">The identifier of the camera.</param>
        /// <param name="ct">The cancellation token to cancel a long-running operation.</param>
        /// <returns>The AudioInput.I<channel>.Enable parameter.</returns>
        Task<CameraAudioStatus> GetAudioStatusAsync(CameraId cameraId, CancellationToken ct);

        /// <summary>
        /// Task that asynchronously enables audio and returns true if successful.
        /// </summary>
        /// <param name="cameraId">The identifier of the camera.</param>
        /// <param name="ct">The cancellation token to cancel a long-running operation.</param>
        /// <returns>True if the AudioInput.I<channel>.Enable parameter was set to yes and successful, otherwise false.</returns>
        Task<bool> EnableAudioAsync(CameraId cameraId, CancellationToken ct);

        /// <summary>
        /// Task that asynchronously disables audio and returns true if successful.
        /// </summary>
        /// <param name="cameraId">The identifier of the camera.</param>
        /// <param name="ct">The cancellation token to cancel a long-running operation.</param>
        /// <returns>True if the AudioInput.I<channel>.Enable parameter was set to no and successful, otherwise false.</returns>
        Task<bool> DisableAudioAsync(CameraId cameraId, CancellationToken ct);
    }

}
