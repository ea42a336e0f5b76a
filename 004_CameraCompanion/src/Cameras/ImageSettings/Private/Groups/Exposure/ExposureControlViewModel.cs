/*
 * View model for the exposure group of image settings. The base class receives the group
 * parameters and the exposure parser. The constructor then passes the base's ImageSettings
 * snapshot to the provider once per control, which yields eight child view models. The children
 * sit in get-only properties, so each instance builds them once and the view binds to them for its
 * whole lifetime.
 */
namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.Exposure
{
    internal class ExposureControlViewModel : ImageSettingsGroupViewModelBase<ExposureSettings>
    {
        public ExposureControlViewModel(
            ImageSettingsGroupParameters groupParameters,
            ExposureSettingsParser exposureSettingsParser,
            IExposureSettingsViewModelsProvider provider) : base(groupParameters, exposureSettingsParser)
        {
            // The base constructor runs before this body, so ImageSettings already holds whatever
            // the base set up from the parser, and every provider call gets that same snapshot.
            FlickerControl = provider.ProvideFlickerControlViewModel(ImageSettings);
            BlurNoiseTradeOff = provider.ProvideBlurNoiseTradeOffViewModel(ImageSettings);
            MaxShutter = provider.ProvideMaxShutterViewModel(ImageSettings);
            MaxGain = provider.ProvideMaxGainViewModel(ImageSettings);
            ExposureLevel = provider.ProvideExposureLevelViewModel(ImageSettings);
            // ExposureSettings stores wide dynamic range as an enum, but this property is a bool
            // view model; the provider does that conversion.
            WideDynamicRangeEnabled = provider.ProvideWideDynamicRangeViewModel(ImageSettings);
            DynamicContrastEnabled = provider.ProvideDynamicContrastEnabledViewModel(ImageSettings);
            DynamicContrastLevel = provider.ProvideDynamicContrastLevelViewModel(ImageSettings);
        }

        /// <summary>
        /// The display name comes from localized resources rather than from the parameter tree.
        /// </summary>
        public override string Name => Properties.Resources.ImageSettings_Exposure;

        public override ImageSettingsGroup ImageSettingsGroup => ImageSettingsGroup.Exposure;

        public Controls.EnumImageSettingViewModel FlickerControl { get; }
        public Controls.IntegerImageSettingViewModel BlurNoiseTradeOff { get; }
        public Controls.EnumImageSettingViewModel MaxShutter { get; }
        public Controls.EnumImageSettingViewModel MaxGain { get; }
        public Controls.IntegerImageSettingViewModel ExposureLevel { get; }
        public Controls.BoolImageSettingViewModel WideDynamicRangeEnabled { get; }
        public Controls.BoolImageSettingViewModel DynamicContrastEnabled { get; }
        public Controls.IntegerImageSettingViewModel DynamicContrastLevel { get; }
    }
}
