namespace CameraCompanion.RemoteAccess.Installation
{
    /// <summary>
    /// Represents the type of remote access application
    /// </summary>
    public enum RemoteAccessApplicationType
    {
        /// <summary>
        /// Unknown type of remote access application
        /// </summary>
        Unknown,
        /// <summary>
        /// Remote access application is an ACAP application
        /// </summary>
        Acap,
        /// <summary>
        /// Remote access application is an add-on
        /// </summary>
        Addon
    }
}
