/*
 * Holds the full set of settings for one privacy mask window: its index, its name, its enable
 * flag, its position and size settings, and the resolution those pixel values are measured in.
 */
namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.PrivacyMask
{
    using SettingTypes;

    class MaskWindowSettings
    {
        /// <summary>
        /// Every argument is stored unchanged, and the properties are getter-only, so an instance
        /// never changes after it is built.
        /// </summary>
        public MaskWindowSettings(
            MaskIndex maskIndex,
            StringImageSetting name,
            BoolImageSetting isEnabled,
            IntegerImageSetting positionX,
            IntegerImageSetting positionY,
            IntegerImageSetting width,
            IntegerImageSetting height,
            Resolution referenceResolution)
        {
            MaskIndex = maskIndex;
            Name = name;
            IsEnabled = isEnabled;
            PositionX = positionX;
            PositionY = positionY;
            Width = width;
            Height = height;
            ReferenceResolution = referenceResolution;
        }

        public MaskIndex MaskIndex { get; }

        public StringImageSetting Name { get; }

        public BoolImageSetting IsEnabled { get; }

        public IntegerImageSetting PositionX { get; }

        public IntegerImageSetting PositionY { get; }

        public IntegerImageSetting Width { get; }

        public IntegerImageSetting Height { get; }

        /// <summary>
        /// The position and size values are in this resolution's pixels. MaskWindowViewModel passes
        /// it on as the native resolution for scaling and for the default rectangle.
        /// </summary>
        public Resolution ReferenceResolution { get; }
    }
}
