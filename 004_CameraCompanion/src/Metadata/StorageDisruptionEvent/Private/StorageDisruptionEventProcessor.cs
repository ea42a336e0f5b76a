/*
 * Turns device metadata events about storage disruption into storage-state notifications for one
 * disk of a device. For a matching event it reads the disruption flag from the data values and the
 * disk id from the source values. It then forwards both, with the device serial number, to the
 * storage disruption receiver. Events on other topics are ignored, and events lacking either value
 * are logged and dropped.
 */
namespace CameraCompanion.Metadata.StorageDisruptionEvent.Private
{
    using Axis.Core.Contracts;
    using Axis.Core.Logging;
    using CameraCompanion.Metadata.Private;
    using Devices.Storage;

    internal class StorageDisruptionEventProcessor : IMetaDataEventProcessor
    {
        private const string StorageDisruptionEventTopic = "tnsaxis:Storage/Disruption";

        private const string DiskIdKey = "disk_id";

        private const string DisruptionKey = "disruption";

        private const string Active = "1";
        private readonly IStorageDisruptionReciever storageDisruptionReciever;

        public StorageDisruptionEventProcessor(IStorageDisruptionReciever storageDisruptionReciever)
        {
            this.storageDisruptionReciever = storageDisruptionReciever;
        }

        public void ProcessEvent(MetadataEvent metadataEvent)
        {
            Parameter.RequiresNotNull(metadataEvent);
            // This is a substring test, so any topic containing this text matches.
            if (metadataEvent.Topic.Contains(StorageDisruptionEventTopic))
            {
                if (!metadataEvent.TryParseDataValue(DisruptionKey, out var disruption))
                {
                    Log.Warn($"Failed to parse disk disruption value from device: {metadataEvent.SerialNumber}");
                    return;
                }

                if (!metadataEvent.TryParseSourceValue(DiskIdKey, out var diskId))
                {
                    Log.Warn($"Failed to parse disk id from device: {metadataEvent.SerialNumber}");
                    return;
                }

                // Only the exact string "1" means disruption; any other value, such as "0", maps
                // to Ok.
                this.storageDisruptionReciever.NotifyStorageDisruptionStateChanged(
                    metadataEvent.SerialNumber,
                    disruption.Equals(Active) ? StorageState.Disruption : StorageState.Ok,
                    diskId);
            }
        }
    }
}
