/*
 * Holds the fixed name of the continuous recording action rule, kept separate from the action
 * name, as a read-only string setting.
 */
using CameraCompanion.Recordings.ActionRules;
using Common.Settings;

namespace CameraCompanion.Settings
{
    internal class CameraContinuousActionRuleName : ApplicationReadOnlySetting<string>, IContinuousActionRuleNameSetting
    {
        public CameraContinuousActionRuleName() : base("ACC_Continuous")
        {
        }
    }
}
