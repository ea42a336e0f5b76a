namespace CameraCompanion.RemoteAccess
{
    /// <summary>
    /// Outcome of upgrading the remote access application on a set of devices, as the configuration
    /// services and the log-in warning dialog read it.
    /// </summary>
    public enum RemoteAccessUpgradeResult
    {
        FinishedNeedsCameraReboot,
        FailedOrUnattended,
        CanceledNotAllowed,
        CanceledByUser,
        InternalError,
        ClientUpgradeNeeded,
        ApplicationIncompatibleAndRemote
    }
}
