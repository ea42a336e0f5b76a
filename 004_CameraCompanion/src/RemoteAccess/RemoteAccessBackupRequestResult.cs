namespace CameraCompanion.RemoteAccess
{
    /// <summary>
    /// Represents result of a RemoteAccess backup
    /// </summary>
    public enum RemoteAccessBackupRequestResult
    {
        /// <summary>
        /// RemoteAccess was backed up successfully
        /// </summary>
        Ok,
        /// <summary>
        /// RemoteAccess backup failed
        /// </summary>
        Failed,
        /// <summary>
        /// RemoteAccess backup request canceled
        /// </summary>
        Canceled,
        /// <summary>
        /// RemoteAccess backup result was unknown
        /// </summary>
        Unknown
    }
}
