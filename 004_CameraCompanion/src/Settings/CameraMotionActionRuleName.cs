/*
 * Holds the fixed name of the motion action rule as a read-only string setting, exposed through
 * IMotionActionRuleNameSetting.
 */
using CameraCompanion.Recordings.ActionRules;
using Common.Settings;

namespace CameraCompanion.Settings
{
    internal class CameraMotionActionRuleName : ApplicationReadOnlySetting<string>, IMotionActionRuleNameSetting
    {
        public CameraMotionActionRuleName() : base("ACC_Motion")
        {
        }
    }
}
