/*
 * Turns camera metadata events about calls into call state notifications. ProcessEvent ignores any
 * event whose topic is not the call state topic or whose data lacks a CallState entry. For the
 * remaining events it maps the reported string to a CallState. It then passes that state, with the
 * event's serial number, to the injected notification receiver.
 */
using Axis.Core.Contracts;
using Axis.Core.Globalization;
using Axis.Core.Logging;
using CameraCompanion.LiveView.DoorStation;

namespace CameraCompanion.Media.Metadata.Private
{
    internal class CallEventProcessor : IMetaDataEventProcessor
    {
        private const string CallStateEventTopic = "tnsaxis:Call/State";
        private const string CallStateEventKey = "CallState";
        private const string CallStateEventCallingValue = "Calling";
        private const string CallStateEventActiveValue = "Active";

        private readonly ICallNotificationReceiver callNotificationReceiver;

        public CallEventProcessor(ICallNotificationReceiver callNotificationReceiver)
        {
            this.callNotificationReceiver = callNotificationReceiver;
        }

        public void ProcessEvent(MetadataEvent metadataEvent)
        {
            Parameter.RequiresNotNull(metadataEvent, nameof(metadataEvent));

            // Topic matching is an exact, case-sensitive string comparison.
            if (metadataEvent.Topic.Equals(CallStateEventTopic) && metadataEvent.Data.ContainsKey(CallStateEventKey))
            {
                string callStateString = metadataEvent.Data[CallStateEventKey];
                Log.Info($"Call event from {metadataEvent.SerialNumber}. State: {callStateString}");

                CallState newCallState = ParseCallState(callStateString);
                callNotificationReceiver.NotifyCallStateChanged(metadataEvent.SerialNumber, newCallState);
            }
        }

        /// <summary>
        /// Calling maps to IncomingCall and Active maps to OngoingCall; any other value, including
        /// an empty string or different casing, becomes NoCall.
        /// </summary>
        private static CallState ParseCallState(string callStateString)
        {
            switch (callStateString)
            {
                case CallStateEventCallingValue:
                    return CallState.IncomingCall;
                case CallStateEventActiveValue:
                    return CallState.OngoingCall;
                default:
                    return CallState.NoCall;
            }
        }
    }
}
