/*
 * Holds the fixed name of the low-quality action rule as a read-only string setting, exposed
 * through ILowActionRuleNameSetting.
 */
using CameraCompanion.Recordings.ActionRules;
using Common.Settings;

namespace CameraCompanion.Settings
{
    internal class CameraLowQualityActionRuleName : ApplicationReadOnlySetting<string>, ILowActionRuleNameSetting
    {
        public CameraLowQualityActionRuleName() : base("ACC_Low")
        {
        }
    }
}
