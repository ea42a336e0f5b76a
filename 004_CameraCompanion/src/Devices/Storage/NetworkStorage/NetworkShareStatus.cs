namespace CameraCompanion.Devices.Storage.NetworkStorage
{
    /// <summary>
    /// Where a camera's test of a network share stands.
    /// </summary>
    internal enum NetworkShareStatus
    {
        Default,
        Working,
        Ok,
        Canceled,
        GeneralError,
        ContactError,
        MountError,
        ReadError,
        WriteError
    }
}
