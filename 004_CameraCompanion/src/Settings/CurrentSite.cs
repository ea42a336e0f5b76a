/*
 * Holds the current settings group as a writable application setting that starts from an empty
 * SettingsGroupSerializable and is exposed through two interfaces with the same name.
 */
using CameraCompanion.Sites.Private;
using Common.Settings;

namespace CameraCompanion.Settings
{
    internal class CurrentSite : ApplicationSetting<SettingsGroupSerializable>,
        CameraCompanion.Sites.Private.ICurrentSettingsGroupSetting,
        global::Common.Settings.ICurrentSettingsGroupSetting
    {
        public CurrentSite() : base(new SettingsGroupSerializable())
        {
        }
    }
}
