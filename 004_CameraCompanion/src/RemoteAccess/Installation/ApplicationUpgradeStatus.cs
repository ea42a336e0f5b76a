namespace CameraCompanion.RemoteAccess.Installation
{
    /// <summary>
    /// Represents the result of an application upgrade
    /// </summary>
    public enum ApplicationUpgradeStatus
    {
        /// <summary>
        /// No need to upgrade the application since it is on the same version as the client
        /// </summary>
        NoNeedToUpgrade,
        /// <summary>
        /// Upgraded the application to match the client version
        /// </summary>
        UpgradedSuccessfully,
        /// <summary>
        /// Another client is connected and the current client must be upgraded in order to use 
        /// the camera via Remote Access
        /// </summary>
        ClientUpgradeNeeded,
        /// <summary>
        /// Tried to upgrade an incompatible local camera
        /// </summary>
        FailedToUpgradeIncompatibleLocalCamera,
        /// <summary>
        /// Tried to upgrade an incompatible remote camera
        /// </summary>
        FailedToUpgradeIncompatibleRemoteCamera,
        /// <summary>
        /// Tried to upgrade a compatible camera
        /// </summary>
        FailedToUpgradeCompatibleCamera,
        /// <summary>
        /// Unable to determine if the camera application is compatible
        /// </summary>
        UnknownApplicationCompatibility,
        /// <summary>
        /// Upgrade was canceled by user.
        /// </summary>
        Canceled,
        NoneInstalledCompatibleCamera,
        NoneInstalled
    }
}
