/*
 * Builds a view model for each appearance setting from one AppearanceSettings instance.
 * Saturation, contrast, brightness and sharpness get integer view models, and white balance and
 * orientation get enum view models.
 */
using CameraCompanion.Cameras.ImageSettings.Private.Controls;

namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.Appearance
{
    internal interface IAppearanceSettingsViewModelsProvider
    {
        IntegerImageSettingViewModel ProvideSaturationViewModel(AppearanceSettings settings);
        IntegerImageSettingViewModel ProvideContrastViewModel(AppearanceSettings settings);
        IntegerImageSettingViewModel ProvideBrightnessViewModel(AppearanceSettings settings);
        IntegerImageSettingViewModel ProvideSharpnessViewModel(AppearanceSettings settings);
        EnumImageSettingViewModel ProvideWhiteBalanceViewModel(AppearanceSettings settings);
        EnumImageSettingViewModel ProvideOrientationViewModel(AppearanceSettings settings);
    }
}
