namespace CameraCompanion.LiveView.Private.AudioTransmission
{
    using NAudio.Wave;

    /// <summary>
    /// Checker class for fetching information about the user's microphone to open microphone settings.
    /// </summary>
    internal class MicrophoneChecker : IMicrophoneChecker
    {
        /// <inheritdoc/>
        public bool IsAnyMicrophoneAvailable => WaveIn.DeviceCount > 0;
    }
}
