namespace CameraCompanion.Devices.DeviceConnection
{
    /// <summary>
    /// Represents the current connection status of a device.
    /// </summary>
    /// <remarks>
    /// Unknown is the last member, so it is not the default value.
    /// </remarks>
    public enum ConnectionStatus
    {
        Ok,
        NoContact,
        UntrustedCertificate,
        InvalidCredentials,

        /// <summary>
        /// Device is connected using valid credentials.
        /// </summary>
        ConnectedAuthorized,

        /// <summary>
        /// Device is connected without valid credentials.
        /// </summary>
        ConnectedUnauthorized,

        /// <summary>
        /// Device is disconnected but is considered to be reachable on the network.
        /// </summary>
        DisconnectedReachable,

        /// <summary>
        /// Device is disconnected and is considered to be unreachable on the network.
        /// </summary>
        DisconnectedUnreachable,

        /// <summary>
        /// Device is connected without valid credentials using a tunnel device.
        /// </summary>
        ConnectedUnauthorizedWithTunnel,

        /// <summary>
        /// Device is connected using valid credentials using a tunnel device.
        /// </summary>
        ConnectedAuthorizedWithTunnel,

        /// <summary>
        /// Device is disconnected and is considered to be unreachable on the network since it is tunneled.
        /// </summary>
        DisconnectedUnreachableDueToTunnel,

        /// <summary>
        /// Device is being added to the scan list.
        /// </summary>
        InDiscovery,

        /// <summary>
        /// Device is being upgraded or rebooted.
        /// </summary>
        InMaintenance,

        /// <summary>
        /// Device is in safe mode, where only supervisor users are allowed to log in.
        /// </summary>
        ConnectedAuthorizedToSafeMode,

        Lost,

        Unknown
    }

    /// <summary>
    /// Helpers for grouping connection states.
    /// </summary>
    internal static class ConnectionStatusExtension
    {
        public static bool IsInMaintenanceOrDiscovery(this ConnectionStatus source)
        {
            // True only for the two transitional states; every connected or disconnected state
            // returns false.
            return source == ConnectionStatus.InMaintenance || source == ConnectionStatus.InDiscovery;
        }
    }
}
