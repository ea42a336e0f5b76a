/*
 * Turns each setting of an ExposureSettings snapshot into a control view model. Each setting is
 * wrapped, with the shared change handler and a localized label, in an
 * ImageSettingViewModelParameter, and that is passed to IImageSettingViewModelProvider. The second
 * type argument is the value type the control edits: string for enum settings, int? for integer
 * settings and bool? for bool settings. Wide dynamic range is the one setting whose type changes:
 * it is parsed as an enum but converted to a bool setting before wrapping.
 */
using CameraCompanion.Cameras.ImageSettings.Private.Controls;
using CameraCompanion.Cameras.ImageSettings.Private.SettingTypes;
using CameraCompanion.Properties;
using CameraCompanion.Cameras.ImageSettings.Private.Translation;

namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.Exposure
{
    internal class ExposureSettingsViewModelsProvider : IExposureSettingsViewModelsProvider
    {
        /// <summary>
        /// Every view model built here gets this same handler, so changes from all exposure
        /// controls reach one place.
        /// </summary>
        private readonly IParamImageSettingsChangedHandler paramImageSettingsChangedHandler;
        private readonly IImageSettingViewModelProvider imageSettingViewModelProvider;

        public ExposureSettingsViewModelsProvider(IParamImageSettingsChangedHandler paramImageSettingsChangedHandler, IImageSettingViewModelProvider imageSettingViewModelProvider)
        {
            this.paramImageSettingsChangedHandler = paramImageSettingsChangedHandler;
            this.imageSettingViewModelProvider = imageSettingViewModelProvider;
        }

        public EnumImageSettingViewModel ProvideFlickerControlViewModel(ExposureSettings settings)
        {
            return imageSettingViewModelProvider.Provide(
                new ImageSettingViewModelParameter<EnumImageSetting, string>(paramImageSettingsChangedHandler, Resources.ExposureSetting_FlickerControl, settings.FlickerControl));
        }

        public IntegerImageSettingViewModel ProvideBlurNoiseTradeOffViewModel(ExposureSettings settings)
        {
            return imageSettingViewModelProvider.Provide(
                new ImageSettingViewModelParameter<IntegerImageSetting, int?>(paramImageSettingsChangedHandler, Resources.ExposureSetting_BlurNoiseTradeOff, settings.BlurNoiseTradeOff));
        }

        public EnumImageSettingViewModel ProvideMaxShutterViewModel(ExposureSettings settings)
        {
            // Max shutter and max gain always arrive as enums, whichever form the camera reported,
            // because the parser has already converted integer ranges.
            return imageSettingViewModelProvider.Provide(
                new ImageSettingViewModelParameter<EnumImageSetting, string>(paramImageSettingsChangedHandler, Resources.ExposureSetting_MaxShutter, settings.MaxShutter));
        }

        public EnumImageSettingViewModel ProvideMaxGainViewModel(ExposureSettings settings)
        {
            return imageSettingViewModelProvider.Provide(
                new ImageSettingViewModelParameter<EnumImageSetting, string>(paramImageSettingsChangedHandler, Resources.ExposureSetting_MaxGain, settings.MaxGain));
        }

        public IntegerImageSettingViewModel ProvideExposureLevelViewModel(ExposureSettings settings)
        {
            return imageSettingViewModelProvider.Provide(
                new ImageSettingViewModelParameter<IntegerImageSetting, int?>(paramImageSettingsChangedHandler, Resources.ExposureSetting_ExposureLevel, settings.ExposureLevel));
        }

        public BoolImageSettingViewModel ProvideWideDynamicRangeViewModel(ExposureSettings settings)
        {
            return imageSettingViewModelProvider.Provide(
                new ImageSettingViewModelParameter<BoolImageSetting, bool?>(paramImageSettingsChangedHandler, Resources.ExposureSetting_WideDynamicRange, ConvertWideDynanicRangeImageSettingToBoolImageSetting(settings.WideDynamicRange)));
        }

        public BoolImageSettingViewModel ProvideDynamicContrastEnabledViewModel(ExposureSettings settings)
        {
            return imageSettingViewModelProvider.Provide(
                new ImageSettingViewModelParameter<BoolImageSetting, bool?>(paramImageSettingsChangedHandler, Resources.ExposureSetting_DynamicContrast, settings.DynamicContrastEnabled));
        }

        public IntegerImageSettingViewModel ProvideDynamicContrastLevelViewModel(ExposureSettings settings)
        {
            return imageSettingViewModelProvider.Provide(
                new ImageSettingViewModelParameter<IntegerImageSetting, int?>(paramImageSettingsChangedHandler, Resources.ExposureSetting_DynamicContrastLevel, settings.DynamicContrastLevel));
        }

        /// <summary>
        /// First converts using the "on"/"off" pair of enum values. Only when that result is not
        /// supported does it retry with the "wdr1"/"off" pair. A supported first result is returned
        /// as it is; otherwise the second attempt's result is returned, supported or not.
        /// </summary>
        private static BoolImageSetting ConvertWideDynanicRangeImageSettingToBoolImageSetting(EnumImageSetting wideDynamicRangeImageSetting)
        {
            BoolImageSetting boolWideDynamicRangeImageSetting = wideDynamicRangeImageSetting.EnumToBoolImageSetting("on", "off");

            if (!boolWideDynamicRangeImageSetting.IsSupported)
            {
                return wideDynamicRangeImageSetting.EnumToBoolImageSetting("wdr1", "off");
            }

            return boolWideDynamicRangeImageSetting;
        }
    }
}
