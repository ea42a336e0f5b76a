namespace CameraCompanion.Devices.Firmware.Private
{
    /// <summary>
    /// Starts a new check for available upgrades and republishes the result.
    /// </summary>
    internal interface IFirmwareUpgradesRefresher
    {
        void Refresh();
    }
}
