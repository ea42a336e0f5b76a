/*
 * Exposes IConfigureHdmiSetting as a read-only boolean application setting that is true by
 * default.
 */
using Common.Settings;

namespace CameraCompanion.Settings
{
    internal class ConfigureHdmiSetting : ApplicationReadOnlySetting<bool>, IConfigureHdmiSetting
    {
        public ConfigureHdmiSetting() : base(true)
        {
        }
    }
}
