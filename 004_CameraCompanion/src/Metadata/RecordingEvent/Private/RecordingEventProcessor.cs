/*
 * Forwards continuous recording state from storage recording metadata events to the recording
 * event receiver, keyed by device serial number. Events on other topics are ignored, and events
 * without a readable recording value are logged and dropped.
 */
using Axis.Core.Contracts;
using Axis.Core.Logging;
using CameraCompanion.Metadata.Private;

namespace CameraCompanion.Metadata.RecordingEvent.Private
{
    internal class RecordingEventProcessor : IMetaDataEventProcessor
    {
        private const string RecordingEventTopic = "tnsaxis:Storage/Recording";
        private const string RecordingKey = "recording";
        private const string Active = "1";
        private readonly IRecordingEventReciever recordingEventReciever;

        public RecordingEventProcessor(IRecordingEventReciever recordingEventReciever)
        {
            this.recordingEventReciever = recordingEventReciever;
        }

        public void ProcessEvent(MetadataEvent metadataEvent)
        {
            Parameter.RequiresNotNull(metadataEvent);
            // This is a substring match, so any topic containing the recording topic is handled.
            if (!metadataEvent.Topic.Contains(RecordingEventTopic))
                return;

            if (
                !metadataEvent.TryParseDataValue(RecordingKey,
                    out string strValue))
            {
                Log.Warn($"Failed to parse recording state from device: {metadataEvent.SerialNumber}.");
                return;
            }

            // Only the exact string "1" counts as active; "0", "true" or any other value maps to
            // Inactive.
            recordingEventReciever.NotifyContinuousRecordingStateChanged(metadataEvent.SerialNumber,
                Equals(strValue, Active) ? RecordingState.Active : RecordingState.Inactive);
        }
    }
}
