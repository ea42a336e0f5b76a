namespace CameraCompanion.Devices.DeviceConnection
{
    /// <summary>
    /// Represents a recorded video provider device.
    /// </summary>
    public class RecordedVideoProviderInfo : IExternalDeviceInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RecordedVideoProviderInfo"/> class.
        /// </summary>
        /// <param name="serialNumber">The serial number.</param>
        public RecordedVideoProviderInfo(string serialNumber)
        {
            // The serial number is stored unchecked; null or blank values are kept as given.
            SerialNumber = serialNumber;
        }

        /// <summary>
        /// Gets the serial number.
        /// </summary>
        /// <value>
        /// The serial number.
        /// </value>
        public string SerialNumber { get; }
    }
}
