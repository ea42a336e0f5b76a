namespace CameraCompanion.Devices.TimeSettings.Private
{
    /// <summary>
    /// Outcome of syncing the clock of one device.
    /// </summary>
    internal enum SyncResult
    {
        Ok,
        Failed,
        Canceled
    }
}
