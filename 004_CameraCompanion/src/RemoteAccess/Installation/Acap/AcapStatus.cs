namespace CameraCompanion.RemoteAccess.Installation.Acap
{
    /// <summary>
    /// The status of an ACAP
    /// </summary>
    public enum AcapStatus
    {
        /// <summary>
        /// OK
        /// </summary>
        Ok,

        /// <summary>
        /// No contact
        /// </summary>
        NoContact,

        /// <summary>
        /// Invalid credentials supplied
        /// </summary>
        InvalidCredentials,

        /// <summary>
        /// Error of unknown kind
        /// </summary>
        Error,

        /// <summary>
        /// Not supported by device
        /// </summary>
        NotSupported,

        /// <summary>
        /// Configuring
        /// </summary>
        Configuring,

        /// <summary>
        /// Disabling
        /// </summary>
        Disabling,

        /// <summary>
        /// Running (Started)
        /// </summary>
        Running,

        /// <summary>
        /// Stopped
        /// </summary>
        Stopped,

        /// <summary>
        /// The ACAP is not installed
        /// </summary>
        NotInstalled,

        /// <summary>
        /// Camera has a license and the client is waiting to start the ACAP
        /// </summary>
        WaitingToBeConfigured,

        /// <summary>
        /// We are requesting the latest status from device
        /// </summary>
        CheckingStatus,

        /// <summary>
        /// We are checking connectivity to NorneTra
        /// </summary>
        CheckingConnectivity,
        
        /// <summary>
        /// No connectivity to NorneTra
        /// </summary>
        NoConnectivity,
        
        /// <summary>
        /// No internet connection
        /// </summary>
        NoInternetConnection,
        
        /// <summary>
        /// Connected using UPnP
        /// </summary>
        UpnpConnected,
    }
}
