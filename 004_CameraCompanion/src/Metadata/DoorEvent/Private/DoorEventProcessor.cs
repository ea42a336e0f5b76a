using System.Globalization;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using CameraCompanion.Devices.IOPorts;
using CameraCompanion.Metadata.Private;

namespace CameraCompanion.Metadata.DoorEvent.Private
{
    /// <summary>
    /// Turns relay events (MetadataEventTopics.DoorEventTopic: source RelayToken, data
    /// LogicalState active/inactive) into door event notifications.
    /// </summary>
    internal class DoorEventProcessor : IMetaDataEventProcessor
    {
        private const string RelayTokenKey = "RelayToken";
        private const string LogicalStateKey = "LogicalState";

        private readonly IDoorEventStatePublisher doorEventStatePublisher;

        public DoorEventProcessor(IDoorEventStatePublisher doorEventStatePublisher)
        {
            this.doorEventStatePublisher = doorEventStatePublisher;
        }

        public void ProcessEvent(MetadataEvent metadataEvent)
        {
            Parameter.RequiresNotNull(metadataEvent);

            if (!metadataEvent.Topic.Equals(MetadataEventTopics.DoorEventTopic))
            {
                return;
            }

            if (!metadataEvent.TryParseSourceValue(RelayTokenKey, out var token) ||
                !uint.TryParse(token, NumberStyles.Integer, CultureInfo.InvariantCulture, out var port))
            {
                Log.Warn($"Failed to parse relay port from {metadataEvent.SerialNumber}.");
                return;
            }

            metadataEvent.TryParseDataValue(LogicalStateKey, out var logicalState);
            var state = logicalState == "active" ? PortState.Active
                : logicalState == "inactive" ? PortState.Inactive
                : PortState.Unknown;

            if (state == PortState.Unknown)
            {
                Log.Warn($"Failed to parse relay state for port {port} on {metadataEvent.SerialNumber}.");
                return;
            }

            doorEventStatePublisher.Publish(metadataEvent.SerialNumber, port, state);
        }
    }
}
