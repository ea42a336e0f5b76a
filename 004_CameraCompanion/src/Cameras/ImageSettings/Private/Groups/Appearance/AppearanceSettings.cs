/*
 * Groups the picture-appearance settings into one holder with no behaviour of its own: four
 * integer settings (saturation, contrast, brightness and sharpness) and two enumerated settings
 * (white balance and orientation), each set once in the constructor and exposed through a
 * getter-only property.
 */
namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.Appearance
{
    using SettingTypes;

    class AppearanceSettings
    {
        /// <summary>
        /// Arguments are stored exactly as passed, with no null check, so a null setting stays null
        /// and reaches whoever reads that property.
        /// </summary>
        public AppearanceSettings(
            IntegerImageSetting saturation,
            IntegerImageSetting contrast,
            IntegerImageSetting brightness,
            IntegerImageSetting sharpness,
            EnumImageSetting whiteBalance,
            EnumImageSetting orientation)
        {
            Saturation = saturation;
            Contrast = contrast;
            Brightness = brightness;
            Sharpness = sharpness;
            WhiteBalance = whiteBalance;
            Orientation = orientation;
        }

        public IntegerImageSetting Saturation { get; }
        public IntegerImageSetting Contrast { get; }
        public IntegerImageSetting Brightness { get; }
        public IntegerImageSetting Sharpness { get; }
        public EnumImageSetting WhiteBalance { get; }
        public EnumImageSetting Orientation { get; }
    }
}
