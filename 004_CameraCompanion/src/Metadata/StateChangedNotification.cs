namespace CameraCompanion.Metadata
{
    /// <summary>
    /// Notification for when the connection state of a camera changed.
    /// </summary>
    public class StateChangedNotification
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StateChangedNotification"/> class.
        /// </summary>
        /// <param name="serialNumber">The serial number of the device connected.</param>
        /// <param name="isConnected">True if connected, false otherwise.</param>
        public StateChangedNotification(string serialNumber, bool isConnected)
        {
            // Neither value is checked, so the serial number may be null or empty here, unlike the
            // storage and recording events.
            this.SerialNumber = serialNumber;
            this.IsConnected = isConnected;
        }

        /// <summary>
        /// Gets the serial number the notification is for.
        /// </summary>
        public string SerialNumber { get; }

        /// <summary>
        /// Gets a value indicating whether the state is connected or not.
        /// </summary>
        public bool IsConnected { get; }
    }
}
