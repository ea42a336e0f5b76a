/*
 * Holds the fixed name of the motion action as a read-only string setting, exposed through
 * IMotionActionNameSetting.
 */
using CameraCompanion.Recordings.ActionRules.Private;
using Common.Settings;

namespace CameraCompanion.Settings
{
    internal class CameraMotionActionName : ApplicationReadOnlySetting<string>, IMotionActionNameSetting
    {
        public CameraMotionActionName() : base("ACC_MotionAction")
        {
        }
    }
}
