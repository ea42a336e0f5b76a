namespace CameraCompanion.RemoteAccess.Installation
{
    /// <summary>
    /// Represents the status of the remote access
    /// </summary>
    public enum RemoteAccessStatus
    {
        /// <summary>
        /// The remote access is stopped
        /// </summary>
        Stopped,

        /// <summary>
        /// The remote access application is checking the status
        /// </summary>
        CheckingStatus,

        /// <summary>
        /// The remote access application is being disabled
        /// </summary>
        Disabling,

        /// <summary>
        /// The remote access is running
        /// </summary>
        Running,

        /// <summary>
        /// The remote access application is not installed
        /// </summary>
        NotInstalled,

        /// <summary>
        /// Unable to retrieve remote access status
        /// </summary>
        Error,

        /// <summary>
        /// The remote access is configuring
        /// </summary>
        Configuring,

        /// <summary>
        /// The remote access connectivity is being checked
        /// </summary>
        CheckingConnectivity,

        /// <summary>
        /// The remote access is alive but not supported
        /// </summary>
        NotSupported,

        /// <summary>
        /// The remote access is alive but there is no internet connection
        /// </summary>
        NoConnectivity,

        /// <summary>
        /// The remote access has no internet connection
        /// </summary>
        NoInternetConnection,

        /// <summary>
        /// The camera is using UPNP and has a connection
        /// </summary>
        UpnpConnected,

        /// <summary>
        /// The camera is waiting to be configured with a hostname and a password
        /// </summary>
        WaitingToBeConfigured,

        /// <summary>
        /// The camera is configured but not responding. 
        /// </summary>
        NoContact,

        /// <summary>
        /// Credentials are invalid 
        /// </summary>
        InvalidCredentials
    }
}
