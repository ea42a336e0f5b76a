/*
 * Holds one parsed snapshot of the eight exposure settings. ExposureSettingsParser builds it in a
 * single constructor call, and the view model provider reads each property to build one control.
 */
using CameraCompanion.Cameras.ImageSettings.Private.SettingTypes;

namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.Exposure
{
    internal class ExposureSettings
    {
        public ExposureSettings(EnumImageSetting flickerControl,
            IntegerImageSetting blurNoiseTradeOff,
            EnumImageSetting maxShutter,
            EnumImageSetting maxGain,
            IntegerImageSetting exposureLevel,
            EnumImageSetting wideDynamicRange,
            BoolImageSetting dynamicContrastEnabled,
            IntegerImageSetting dynamicContrastLevel)
        {
            FlickerControl = flickerControl;
            BlurNoiseTradeOff = blurNoiseTradeOff;
            MaxShutter = maxShutter;
            MaxGain = maxGain;
            ExposureLevel = exposureLevel;
            // Wide dynamic range stays an enum here; the bool form exists only in the view model
            // provider.
            WideDynamicRange = wideDynamicRange;
            DynamicContrastEnabled = dynamicContrastEnabled;
            DynamicContrastLevel = dynamicContrastLevel;
        }

        /// <summary>
        /// Every property is get-only and set only in the constructor, so a snapshot never changes
        /// after parsing; reading fresh values means parsing a new instance.
        /// </summary>
        public EnumImageSetting FlickerControl { get; }
        public IntegerImageSetting BlurNoiseTradeOff { get; }
        public EnumImageSetting MaxShutter { get; }
        public EnumImageSetting MaxGain { get; }
        public IntegerImageSetting ExposureLevel { get; }
        public EnumImageSetting WideDynamicRange { get; }
        public BoolImageSetting DynamicContrastEnabled { get; }
        public IntegerImageSetting DynamicContrastLevel { get; }
    }
}
