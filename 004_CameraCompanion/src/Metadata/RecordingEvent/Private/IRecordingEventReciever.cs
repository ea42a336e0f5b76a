/*
 * Receives a change in a device's continuous recording state, keyed by serial number.
 */
namespace CameraCompanion.Metadata.RecordingEvent.Private
{
    internal interface IRecordingEventReciever
    {
        void NotifyContinuousRecordingStateChanged(string serialNumber, RecordingState recordingState);
    }
}
