namespace CameraCompanion.LiveView.Private.AudioTransmission
{
    /// <summary>
    /// Service for providing check microphone availability.
    /// </summary>
    internal interface IMicrophoneChecker
    {
        /// <summary>
        /// Check this before offering two-way audio, since it cannot transmit without a microphone.
        /// </summary>
        bool IsAnyMicrophoneAvailable { get; }
    }
}
