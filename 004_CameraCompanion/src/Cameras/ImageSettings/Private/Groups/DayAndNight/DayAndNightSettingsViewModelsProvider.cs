/*
 * Wraps the two day and night settings in bindable view models. Each method packs four things into
 * an ImageSettingViewModelParameter: the shared change handler, a localized label, the setting
 * from the snapshot, and a false flag. It then hands that parameter to the injected provider. The
 * IR cut filter carries string values and the night threshold int?.
 */
namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.DayAndNight
{
    using CameraCompanion.Cameras.ImageSettings.Private.Controls;
    using CameraCompanion.Cameras.ImageSettings.Private.SettingTypes;
    using CameraCompanion.Properties;

    internal class DayAndNightSettingsViewModelsProvider : IDayAndNightSettingsViewModelsProvider
    {
        /// <summary>
        /// Shared by both view models created here.
        /// </summary>
        private readonly IParamImageSettingsChangedHandler paramImageSettingsChangedHandler;
        private readonly IImageSettingViewModelProvider imageSettingViewModelProvider;

        public DayAndNightSettingsViewModelsProvider(
            IParamImageSettingsChangedHandler paramImageSettingsChangedHandler,
            IImageSettingViewModelProvider imageSettingViewModelProvider)
        {
            this.paramImageSettingsChangedHandler = paramImageSettingsChangedHandler;
            this.imageSettingViewModelProvider = imageSettingViewModelProvider;
        }

        /// <summary>
        /// DayAndNightControlViewModel compares the Value of this view model with "auto" to derive
        /// IsIrCutFilterSetToAuto.
        /// </summary>
        public EnumImageSettingViewModel ProvideIrCutFilterViewModel(DayAndNightSettings settings)
            => imageSettingViewModelProvider.Provide(
                new ImageSettingViewModelParameter<EnumImageSetting, string>(
                    paramImageSettingsChangedHandler,
                    Resources.DayAndNight_IrCutFilter,
                    settings.IrcutFilter,
                    false));

        public IntegerImageSettingViewModel ProvideNightThresholdViewModel(DayAndNightSettings settings)
            => imageSettingViewModelProvider.Provide(
                new ImageSettingViewModelParameter<IntegerImageSetting, int?>(
                    paramImageSettingsChangedHandler,
                    Resources.DayAndNight_NightThreshold,
                    settings.NightThreshold,
                    false));
    }
}
