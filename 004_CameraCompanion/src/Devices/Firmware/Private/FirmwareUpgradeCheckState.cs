namespace CameraCompanion.Devices.Firmware.Private
{
    /// <summary>
    /// Outcome of the latest check for available upgrades.
    /// </summary>
    internal enum FirmwareUpgradeCheckState
    {
        NoCheckDone,
        Successful,
        Failed
    }
}
