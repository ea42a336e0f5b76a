/*
 * Builds the enum view model for the IR cut filter and the integer view model for the night
 * threshold.
 */
using CameraCompanion.Cameras.ImageSettings.Private.Controls;

namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.DayAndNight
{
    internal interface IDayAndNightSettingsViewModelsProvider
    {
        EnumImageSettingViewModel ProvideIrCutFilterViewModel(DayAndNightSettings settings);
        IntegerImageSettingViewModel ProvideNightThresholdViewModel(DayAndNightSettings settings);
    }
}
