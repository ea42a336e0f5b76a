/*
 * Immutable result of one overlay parse, holding the eight overlay settings in the order the
 * parser builds them. The date format is kept as a free string and is only turned into a choice
 * list by the view model provider. The time format and the background colour are already
 * enumeration settings.
 */
using CameraCompanion.Cameras.ImageSettings.Private.SettingTypes;

namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.Overlay
{
    internal class OverlaySettings
    {
        public OverlaySettings(BoolImageSetting showText, StringImageSetting overlayText,
            BoolImageSetting showDate, BoolImageSetting customDateFormatEnabled, StringImageSetting dateFormat,
            BoolImageSetting showTime, EnumImageSetting timeFormat, EnumImageSetting backgroundColor)
        {
            ShowText = showText;
            OverlayText = overlayText;
            ShowDate = showDate;
            CustomDateFormatEnabled = customDateFormatEnabled;
            DateFormat = dateFormat;
            ShowTime = showTime;
            TimeFormat = timeFormat;
            BackgroundColor = backgroundColor;
        }

        public BoolImageSetting ShowText { get; }
        public StringImageSetting OverlayText { get; }
        public BoolImageSetting ShowDate { get; }
        public BoolImageSetting CustomDateFormatEnabled { get; }
        public StringImageSetting DateFormat { get; }
        public BoolImageSetting ShowTime { get; }
        public EnumImageSetting TimeFormat { get; }
        public EnumImageSetting BackgroundColor { get; }
    }
}
