namespace CameraCompanion.Media.Audio.Configuration
{
    /// <summary>
    /// Status of the AudioInput.I<channel>.Enable parameter.
    /// </summary>
    public enum CameraAudioStatus
    {
        /// <summary>
        /// Not yet read from the camera.
        /// </summary>
        Unknown,
        /// <summary>
        /// The firmware is too old for the parameter to be read.
        /// </summary>
        OldFirmware,
        /// <summary>
        /// The camera has no audio input.
        /// </summary>
        NotSupported,
        Disabled,
        Enabled
    }
}
