/*
 * Holds the fixed name of the LED action rule as a read-only string setting used by camera
 * installation.
 */
using CameraCompanion.SetupWizard.InstallCameras;
using Common.Settings;

namespace CameraCompanion.Settings
{
    internal class CameraLedActionRuleName : ApplicationReadOnlySetting<string>, ILedActionRuleNameSetting
    {
        public CameraLedActionRuleName() : base("ACC_LED")
        {
        }
    }
}
