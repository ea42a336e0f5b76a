/*
 * Holds the fixed name of the low-quality action as a read-only string setting, exposed through
 * ILowActionNameSetting.
 */
using CameraCompanion.Devices.ActionRules.Private;
using Common.Settings;

namespace CameraCompanion.Settings
{
    internal class CameraLowActionName : ApplicationReadOnlySetting<string>, ILowActionNameSetting
    {
        public CameraLowActionName() : base("ACC_LowAction")
        {
        }
    }
}
