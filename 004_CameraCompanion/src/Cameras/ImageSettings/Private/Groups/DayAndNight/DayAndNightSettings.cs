/*
 * Immutable pair of the parsed IR cut filter and night threshold settings. The constructor sets
 * both once, and the view model provider reads them.
 */
namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.DayAndNight
{
    using CameraCompanion.Cameras.ImageSettings.Private.SettingTypes;

    internal class DayAndNightSettings
    {
        public DayAndNightSettings(
            EnumImageSetting ircutFilter,
            IntegerImageSetting nightThreshold)
        {
            IrcutFilter = ircutFilter;
            NightThreshold = nightThreshold;
        }

        public EnumImageSetting IrcutFilter { get; }
        public IntegerImageSetting NightThreshold { get; }
    }
}
