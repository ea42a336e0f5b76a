/*
 * Turns call metadata events into call states. Events on the exact call-state topic that carry a
 * CallState data value are logged, mapped to a CallState and handed to the call state publisher
 * with the device's serial number. Events on other topics, or without that value, are ignored
 * without logging.
 */
using System;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using CameraCompanion.LiveView.DoorStation;
using CameraCompanion.Metadata.Private;

namespace CameraCompanion.Metadata.CallStateNotification.Private
{
    internal class CallEventProcessor : IMetaDataEventProcessor
    {
        private const string CallStateEventKey = "CallState";
        private const string CallStateEventCallingValue = "Calling";
        private const string CallStateEventActiveValue = "Active";
        private readonly ICallStatePublisher callStatePublisher;

        public CallEventProcessor(ICallStatePublisher callStatePublisher)
        {
            this.callStatePublisher = callStatePublisher;
        }

        public void ProcessEvent(MetadataEvent metadataEvent)
        {
            Parameter.RequiresNotNull(metadataEvent);
            // The topic must match exactly, unlike the substring check the recording and
            // system-ready processors use.
            if (metadataEvent.Topic.Equals("tnsaxis:Call/State") &&
                metadataEvent.TryParseDataValue(CallStateEventKey, out string callStateValue))
            {
                Log.Info("Call event from {0}. State: {1}".FormatInvariant(metadataEvent.SerialNumber, callStateValue));
                CallState newCallState = ParseCallState(callStateValue);
                callStatePublisher.Publish(metadataEvent.SerialNumber, newCallState);
            }
        }

        /// <summary>
        /// The match is case-sensitive: "Calling" gives IncomingCall, "Active" gives OngoingCall,
        /// and anything else gives NoCall, such as "calling", an empty string or null. Unknown
        /// values therefore still publish a state.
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
