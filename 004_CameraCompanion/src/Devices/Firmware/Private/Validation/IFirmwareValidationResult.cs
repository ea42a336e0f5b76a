namespace CameraCompanion.Devices.Firmware.Private.Validation
{
    /// <summary>
    /// Outcome of checking a chosen firmware file; GetMessage explains an invalid result.
    /// </summary>
    internal interface IFirmwareValidationResult
    {
        bool IsValid { get; }

        string GetMessage();
    }
}
