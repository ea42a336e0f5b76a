using CameraCompanion.Cameras.ImageSettings.Private.Controls;
using CameraCompanion.Utility;

namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.Exposure
{
    /// <summary>
    /// One method per exposure control, each taking the same parsed settings snapshot.
    /// </summary>
    internal interface IExposureSettingsViewModelsProvider
    {
        EnumImageSettingViewModel ProvideFlickerControlViewModel(ExposureSettings settings);
        IntegerImageSettingViewModel ProvideBlurNoiseTradeOffViewModel(ExposureSettings settings);
        EnumImageSettingViewModel ProvideMaxShutterViewModel(ExposureSettings settings);
        EnumImageSettingViewModel ProvideMaxGainViewModel(ExposureSettings settings);
        IntegerImageSettingViewModel ProvideExposureLevelViewModel(ExposureSettings settings);
        BoolImageSettingViewModel ProvideWideDynamicRangeViewModel(ExposureSettings settings);
        BoolImageSettingViewModel ProvideDynamicContrastEnabledViewModel(ExposureSettings settings);
        IntegerImageSettingViewModel ProvideDynamicContrastLevelViewModel(ExposureSettings settings);
    }
}
