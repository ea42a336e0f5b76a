namespace CameraCompanion.Metadata.RecordingEvent
{
    using Axis.Core.Contracts;

    /// <summary>
    /// Event for when the camera state has been changed to continuous recording.
    /// </summary>
    public class ContinuousRecordingEvent
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ContinuousRecordingEvent" /> class.
        /// </summary>
        /// <param name="serialNumber">The serial number of the device connected.</param>
        /// <param name="recordingState">The recording state of the device.</param>
        public ContinuousRecordingEvent(string serialNumber, RecordingState recordingState)
        {
            // The serial number must be non-blank; the recording state is passed on as it is.
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber);
            this.SerialNumber = serialNumber;
            this.RecordingState = recordingState;
        }

        /// <summary>
        /// Gets the serial number the notification is for.
        /// </summary>
        public string SerialNumber { get; }

        /// <summary>
        /// Gets the recording state of the device.
        /// </summary>
        public RecordingState RecordingState { get; }
    }
}
