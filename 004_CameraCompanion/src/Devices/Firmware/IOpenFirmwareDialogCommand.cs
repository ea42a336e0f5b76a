namespace CameraCompanion.Devices.Firmware
{
    /// <summary>
    /// The command that opens the firmware dialog.
    /// </summary>
    internal interface IOpenFirmwareDialogCommand
    {
    }
}
