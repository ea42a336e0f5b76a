/*
 * Converts virtual input metadata events into port state updates. For the exact virtual input
 * topic, it reads the port number from the event's source values and the active flag from its data
 * values, then publishes both with the device serial number. Each parse failure logs a warning and
 * drops the event, so only events with a parsable port and a state of "0" or "1" reach the
 * publisher.
 */
using System.Globalization;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using CameraCompanion.Devices.IOPorts;
using CameraCompanion.Metadata.Private;

namespace CameraCompanion.Metadata.VirtualInputStateNotification.Private
{
    internal class VirtualInputEventProcessor : IMetaDataEventProcessor
    {
        private const string PortKey = "port";
        private const string PortStateKey = "active";

        private const string InactiveState = "0";
        private const string ActiveState = "1";
        private readonly IVirtualInputStatePublisher virtualInputStatePublisher;

        public VirtualInputEventProcessor(IVirtualInputStatePublisher virtualInputStatePublisher)
        {
            this.virtualInputStatePublisher = virtualInputStatePublisher;
        }

        public void ProcessEvent(MetadataEvent metadataEvent)
        {
            Parameter.RequiresNotNull(metadataEvent);

            // The topic must match exactly; other topics return without logging.
            if (!metadataEvent.Topic.Equals("tns1:Device/tnsaxis:IO/VirtualInput"))
                return;

            string productSerialNumber = metadataEvent.SerialNumber;
            if (!TryParsePort(metadataEvent, out uint port))
            {
                Log.Warn($"Failed to parse virtual input port from {productSerialNumber}.");
                return;
            }

            if (!TryParsePortState(metadataEvent, out PortState state))
            {
                Log.Warn($"Failed to parse virtual input port state for port {port} on {productSerialNumber}");
                return;
            }

            virtualInputStatePublisher.Publish(productSerialNumber, port, state);
        }

        private static bool TryParsePort(MetadataEvent metadataEvent, out uint port)
        {
            // The port is set to 0 before any failure return, so callers always see a defined
            // value.
            port = 0;

            if (!metadataEvent.TryParseSourceValue(PortKey,
                out string strValue))
                return false;

            // Integer style with invariant culture accepts surrounding whitespace and a leading
            // sign: " 3 " and "+3" give 3, while "-1" or a non-number fails. "0" parses here, but
            // VirtualInputMediator.Publish requires a port above 0.
            return uint.TryParse(strValue,
                NumberStyles.Integer,
                CultureInfo.InvariantCulture,
                out port);
        }

        private static bool TryParsePortState(MetadataEvent metadataEvent, out PortState state)
        {
            // A missing value is logged here and again by ProcessEvent, with the state set to
            // Unknown.
            if (!metadataEvent.TryParseDataValue(PortStateKey, out string strPortStateValue))
            {
                Log.Warn($"Failed to find port state value in metadata for: {metadataEvent.SerialNumber}.");
                state = PortState.Unknown;
                return false;
            }

            state = ParsePortState(strPortStateValue);
            // Unknown serves as the failure marker, so values such as "true" or "2" are rejected
            // rather than published.
            if (state == PortState.Unknown)
            {
                Log.Warn($"Failed to parse virtual input port state for: {metadataEvent.SerialNumber}.");
                return false;
            }

            return true;
        }

        private static PortState ParsePortState(string stateStringValue)
        {
            switch (stateStringValue)
            {
                case InactiveState:
                    return PortState.Inactive;
                case ActiveState:
                    return PortState.Active;
                default:
                    return PortState.Unknown;
            }
        }
    }
}
