using Common.Text;

namespace CameraCompanion.Devices.DeviceConnection
{
    /// <summary>
    /// Represents a notification regarding a change in a devices <see cref="ConnectionStatus">status</see>.
    /// </summary>
    public class ConnectionStatusChangedNotification
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectionStatusChangedNotification"/> class.
        /// </summary>
        /// <param name="serialNumber">The devices serial number.</param>
        /// <param name="oldStatus">The status before the change occurred.</param>
        /// <param name="newStatus">The status after the change occurred.</param>
        internal ConnectionStatusChangedNotification(string serialNumber, ConnectionStatus oldStatus, ConnectionStatus newStatus)
        {
            // Values are stored unchecked; old and new status may be equal.
            SerialNumber = serialNumber;
            OldStatus = oldStatus;
            NewStatus = newStatus;
        }

        /// <summary>
        /// Gets the serial number.
        /// </summary>
        /// <value>
        /// The serial number.
        /// </value>
        public string SerialNumber { get; }

        /// <summary>
        /// Gets the status before the change occurred.
        /// </summary>
        /// <value>
        /// The old status.
        /// </value>
        public ConnectionStatus OldStatus { get; }

        /// <summary>
        /// Gets the status after the change occurred.
        /// </summary>
        /// <value>
        /// The new status.
        /// </value>
        public ConnectionStatus NewStatus { get; }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // Produces text such as "ABC123,DisconnectedReachable->ConnectedAuthorized".
            return Format.Text("{0},{1}->{2}", SerialNumber, OldStatus, NewStatus);
        }
    }
}
