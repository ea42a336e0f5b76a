using System.Threading.Tasks;
using CameraCompanion.Cameras;

namespace CameraCompanion.LiveView.Private.AudioTransmission
{
    /// <summary>
    /// Service for providing audio transmissions for cameras.
    /// </summary>
    interface IAudioTransmissionProvider
    {
        /// <summary>
        /// Gives an audio transmission for the camera; call StartAsync on it to begin.
        /// </summary>
        Task<IAudioTransmission> ProvideAsync(CameraId cameraId);
    }
}
