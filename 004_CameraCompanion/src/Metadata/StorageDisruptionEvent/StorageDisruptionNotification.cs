namespace CameraCompanion.Metadata.StorageDisruptionEvent
{
    using Axis.Core.Contracts;
    using Devices.Storage;

    /// <summary>
    /// Object containing information about the storage notification
    /// </summary>
    public class StorageDisruptionNotification
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StorageDisruptionNotification"/> class.
        /// </summary>
        /// <param name="serialNumber">Serial number</param>
        /// <param name="storageState">storage state</param>
        /// <param name="diskId">Id of the disk</param>
        public StorageDisruptionNotification(
            string serialNumber,
            StorageState storageState,
            string diskId)
        {
            // Only the serial number is checked; the disk id may be null or empty, although the
            // mediator requires it when it creates the notification.
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber);
            this.StorageState = storageState;
            this.DiskId = diskId;
            this.SerialNumber = serialNumber;
        }

        /// <summary>
        /// Gets the serial number for the notification
        /// </summary>
        public string SerialNumber { get; }

        /// <summary>
        /// Gets the storage state for the notification
        /// </summary>
        public StorageState StorageState { get; }

        /// <summary>
        /// Gets the disk id the notification is about.
        /// </summary>
        public string DiskId { get; }
    }
}
