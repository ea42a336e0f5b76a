namespace CameraCompanion.RemoteAccess
{
    /// <summary>
    /// Asks the user before remote access is switched off.
    /// </summary>
    internal interface IRemoteAccessWarningService
    {
        /// <summary>
        /// isRemote: the camera is reached through remote access now, so switching it off also
        /// ends this connection.
        /// </summary>
        bool DisableRemoteAccessConfirmedByUser(bool isRemote);
    }
}
