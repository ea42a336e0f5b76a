namespace CameraCompanion.LiveView.Private.TwoWayAudio
{
    /// <summary>
    /// Service for finalizing transmissions in progress
    /// </summary>
    internal interface IAudioTransmissionTerminator
    {
        /// <summary>
        /// Stops every transmission still running, for example on log-out.
        /// </summary>
        void CancelAnyOngoingTransmissions();
    }
}
