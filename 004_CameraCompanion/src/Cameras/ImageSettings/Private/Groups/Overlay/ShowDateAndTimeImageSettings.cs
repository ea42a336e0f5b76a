/*
 * Presents the overlay date and clock switches as a single boolean setting for one checkbox, and
 * writes a new value out to both underlying parameters.
 */
using NameValueCollection = System.Collections.Specialized.NameValueCollection;

namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.Overlay
{
    internal class ShowDateAndTimeImageSettings : SettingTypes.BoolImageSetting
    {
        private readonly SettingTypes.BoolImageSetting showDateImageSetting;
        private readonly SettingTypes.BoolImageSetting showTimeImageSetting;

        /// <summary>
        /// One checkbox for both: supported when both are, and shown as on only when the date and the clock both are.
        /// </summary>
        public ShowDateAndTimeImageSettings(SettingTypes.BoolImageSetting showDate, SettingTypes.BoolImageSetting showTime)
            : base(showDate.IsSupported && showTime.IsSupported, showDate.ParameterPath, showDate.Value == true && showTime.Value == true)
        {
            showDateImageSetting = showDate;
            showTimeImageSetting = showTime;
        }

        public override NameValueCollection GetSettingsCollection(bool? value)
        {
            // Each path gets the same value, formatted by its own setting. For example, true turns
            // both the date and the clock on, so the two cannot be set separately through this
            // setting.
            return new NameValueCollection
            {
                { showDateImageSetting.ParameterPath, showDateImageSetting.GetStringRepresentation(value) },
                {showTimeImageSetting.ParameterPath, showTimeImageSetting.GetStringRepresentation(value) }
            };
        }
    }
}
