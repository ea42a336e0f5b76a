namespace CameraCompanion.RemoteAccess
{
    /// <summary>
    /// Outcome of installing and configuring remote access on a device.
    /// </summary>
    public enum RemoteAccessInstallationResult
    {
        Unknown,
        Successfully,
        AlreadyInstalled,
        NotSupported,
        OnetimeSetupNotReady,
        Failed,
    }
}
