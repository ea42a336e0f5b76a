namespace NorraRia.Inventory.Devices.Private
{
    /// <summary>
    ///     Constant representing values for devices
    /// </summary>
    internal static class DevicesApiConstants
    {
        // GET requests -------------------------------------------------------------
        internal const string GetUsersDevicesPath = "/devices";
        /// <summary>
        /// Identical path strings here differ only by the HTTP method each request uses.
        /// </summary>
        internal const string AddDevicePath = "/devices";
        /// <summary>
        /// {0} is the device id; remove, get and update share this path.
        /// </summary>
        internal const string RemoveDevicePath = "/devices/{0}";
        internal const string GetDevicePath = "/devices/{0}";
        internal const string GetDevicesFromFolderPath = "/folders/{0}/devices";
        internal const string UpdateDevicePath = "/devices/{0}";
        /// <summary>
        /// Listing and adding event topics share one path; {1} is the topic id.
        /// </summary>
        internal const string DeviceTopicsPath = "/devices/{0}/topics";
        internal const string DeviceTopicPath = "/devices/{0}/topics/{1}";
    }
}
