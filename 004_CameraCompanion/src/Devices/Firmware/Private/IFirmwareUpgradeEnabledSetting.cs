using Common.Settings;

namespace CameraCompanion.Devices.Firmware.Private
{
    /// <summary>
    /// Setting kept by <c>Settings.FirmwareUpgradeEnabledSetting</c>.
    /// </summary>
    internal interface IFirmwareUpgradeEnabledSetting : IReadWriteSetting<bool>
    {
    }
}
