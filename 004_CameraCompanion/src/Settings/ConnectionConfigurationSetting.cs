/*
 * Supplies the video connection configuration as a read-only setting whose value is a newly
 * constructed ConnectionConfiguration with that type's own defaults.
 */
using CameraCompanion.Media.Video.Private;
using Common.Settings;

namespace CameraCompanion.Settings
{
    internal class ConnectionConfigurationSetting : ApplicationReadOnlySetting<ConnectionConfiguration>,
        IConnectionConfigurationSetting
    {
        public ConnectionConfigurationSetting() : base(new ConnectionConfiguration())
        {
        }
    }
}
