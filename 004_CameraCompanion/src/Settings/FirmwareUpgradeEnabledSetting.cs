/*
 * Holds whether firmware upgrades are enabled as a writable boolean application setting that
 * starts as true.
 */
using CameraCompanion.Devices.Firmware.Private;
using Common.Settings;

namespace CameraCompanion.Settings
{
    internal class FirmwareUpgradeEnabledSetting : ApplicationSetting<bool>, IFirmwareUpgradeEnabledSetting
    {
        public FirmwareUpgradeEnabledSetting() : base(true)
        {
        }
    }
}
