/*
 * Holds the fixed name of the continuous recording action as a read-only string setting, exposed
 * through IContinuousActionNameSetting.
 */
using CameraCompanion.Recordings.ActionRules.Private;
using Common.Settings;

namespace CameraCompanion.Settings
{
    internal class CameraContinuousActionName : ApplicationReadOnlySetting<string>, IContinuousActionNameSetting
    {
        public CameraContinuousActionName() : base("ACC_ContinuousAction")
        {
        }
    }
}
