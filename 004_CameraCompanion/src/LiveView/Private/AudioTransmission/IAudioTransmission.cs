using System.Threading.Tasks;

namespace CameraCompanion.LiveView.Private.AudioTransmission
{
    /// <summary>
    /// Service for starting and stopping audio transmissions
    /// </summary>
    internal interface IAudioTransmission
    {
        /// <summary>
        /// Attempts to start two-way-audio transmission asynchronously
        /// </summary>
        Task StartAsync();
        
        /// <summary>
        /// Stops active two-way-audio transmission.
        /// </summary>
        void Stop();
    }
}
