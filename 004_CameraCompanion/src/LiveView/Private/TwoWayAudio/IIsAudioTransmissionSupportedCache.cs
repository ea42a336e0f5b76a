using System.Threading.Tasks;

namespace CameraCompanion.LiveView.Private.TwoWayAudio
{
    /// <summary>
    /// Cache to store whether two-way audio transmission to a camera is supported.
    /// </summary>
    interface IIsAudioTransmissionSupportedCache
    {
        /// <summary>
        /// Keyed by device serial number, so all cameras on one device share the answer.
        /// </summary>
        Task<bool> IsAudioTransmissionSupportedAsync(string serialNumber);
    }
}
