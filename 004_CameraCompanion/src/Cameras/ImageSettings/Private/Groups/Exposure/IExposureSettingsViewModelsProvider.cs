/*
 * Contract that the exposure group view model uses to get its eight control view models, one
 * method per control, all fed the same snapshot.
 */
using CameraCompanion.Cameras.ImageSettings.Private.Controls;
using CameraCompanion.Cameras.ImageSettings.Private.Translation;

namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.Exposure
{
    /// <summary>
    /// One method per exposure control, each taking the same parsed settings snapshot.
    /// Builds the view models for exposure settings.
    /// </summary>
    internal interface IExposureSettingsViewModelsProvider
    {
        EnumImageSettingViewModel ProvideFlickerControlViewModel(ExposureSettings settings);
        IntegerImageSettingViewModel ProvideBlurNoiseTradeOffViewModel(ExposureSettings settings);
        EnumImageSettingViewModel ProvideMaxShutterViewModel(ExposureSettings settings);
        EnumImageSettingViewModel ProvideMaxGainViewModel(ExposureSettings settings);
        IntegerImageSettingViewModel ProvideExposureLevelViewModel(ExposureSettings settings);
        /// <summary>
        /// Returns a bool view model even though ExposureSettings holds wide dynamic range as an
        /// enum, so implementations must convert it.
        /// </summary>
        BoolImageSettingViewModel ProvideWideDynamicRangeViewModel(ExposureSettings settings);
        BoolImageSettingViewModel ProvideDynamicContrastEnabledViewModel(ExposureSettings settings);
        IntegerImageSettingViewModel ProvideDynamicContrastLevelViewModel(ExposureSettings settings);
    }
}
