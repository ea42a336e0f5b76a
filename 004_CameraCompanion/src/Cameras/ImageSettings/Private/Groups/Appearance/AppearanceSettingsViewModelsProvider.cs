/*
 * Wraps each appearance setting in a bindable view model. Each Provide method packs four things
 * into an ImageSettingViewModelParameter: the shared change handler, a localized label, the
 * matching setting from the AppearanceSettings snapshot, and a boolean flag. It then passes that
 * parameter to the injected view model provider. Integer settings use int? as the value type and
 * enumerated settings use string. Only orientation passes true for the final flag; the other five
 * pass false.
 */
namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.Appearance
{
    using CameraCompanion.Cameras.ImageSettings.Private.Controls;
    using CameraCompanion.Cameras.ImageSettings.Private.SettingTypes;
    using CameraCompanion.Properties;

    internal class AppearanceSettingsViewModelsProvider : IAppearanceSettingsViewModelsProvider
    {
        /// <summary>
        /// One handler instance is shared by every view model this provider creates, so changes
        /// from all six settings reach the same handler.
        /// </summary>
        private readonly IParamImageSettingsChangedHandler paramImageSettingsChangedHandler;
        private readonly IImageSettingViewModelProvider imageSettingViewModelProvider;

        public AppearanceSettingsViewModelsProvider(
            IParamImageSettingsChangedHandler paramImageSettingsChangedHandler,
            IImageSettingViewModelProvider imageSettingViewModelProvider)
        {
            this.paramImageSettingsChangedHandler = paramImageSettingsChangedHandler;
            this.imageSettingViewModelProvider = imageSettingViewModelProvider;
        }

        /// <summary>
        /// Saturation uses int? as its value type, which matches the IntegerImageSetting it wraps;
        /// contrast, brightness and sharpness below follow the same shape.
        /// </summary>
        public IntegerImageSettingViewModel ProvideSaturationViewModel(AppearanceSettings settings)
            => imageSettingViewModelProvider.Provide(
                new ImageSettingViewModelParameter<IntegerImageSetting, int?>(
                    paramImageSettingsChangedHandler,
                    Resources.AppearanceSetting_Saturation,
                    settings.Saturation,
                    false));

        public IntegerImageSettingViewModel ProvideContrastViewModel(AppearanceSettings settings)
            => imageSettingViewModelProvider.Provide(
                new ImageSettingViewModelParameter<IntegerImageSetting, int?>(
                    paramImageSettingsChangedHandler,
                    Resources.AppearanceSetting_Contrast,
                    settings.Contrast,
                    false));

        public IntegerImageSettingViewModel ProvideBrightnessViewModel(AppearanceSettings settings)
            => imageSettingViewModelProvider.Provide(
                new ImageSettingViewModelParameter<IntegerImageSetting, int?>(
                    paramImageSettingsChangedHandler,
                    Resources.AppearanceSetting_Brightness,
                    settings.Brightness,
                    false));

        public IntegerImageSettingViewModel ProvideSharpnessViewModel(AppearanceSettings settings)
            => imageSettingViewModelProvider.Provide(
                new ImageSettingViewModelParameter<IntegerImageSetting, int?>(
                    paramImageSettingsChangedHandler,
                    Resources.AppearanceSetting_Sharpness,
                    settings.Sharpness,
                    false));

        /// <summary>
        /// White balance values are strings, the same raw values that WhiteBalanceTranslations uses
        /// as keys.
        /// </summary>
        public EnumImageSettingViewModel ProvideWhiteBalanceViewModel(AppearanceSettings settings)
            => imageSettingViewModelProvider.Provide(
                new ImageSettingViewModelParameter<EnumImageSetting, string>(
                    paramImageSettingsChangedHandler,
                    Resources.AppearanceSetting_WhiteBalance,
                    settings.WhiteBalance,
                    false));

        /// <summary>
        /// Differs from the other five methods only in the final flag, which is true here.
        /// </summary>
        public EnumImageSettingViewModel ProvideOrientationViewModel(AppearanceSettings settings)
            => imageSettingViewModelProvider.Provide(
                new ImageSettingViewModelParameter<EnumImageSetting, string>(
                    paramImageSettingsChangedHandler,
                    Resources.AppearanceSetting_Orientation,
                    settings.Orientation,
                    true));
    }
}
