/*
 * Builds overlay view models from one OverlaySettings. Show text and a combined show date-and-time
 * get bool view models, overlay text gets a string one, and date and time format get enum ones.
 */
using CameraCompanion.Cameras.ImageSettings.Private.Controls;

namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.Overlay
{
    internal interface IOverlaySettingsViewModelsProvider
    {
        BoolImageSettingViewModel ProvideShowTextViewModel(OverlaySettings settings);
        StringImageSettingViewModel ProvideOverlayTextViewModel(OverlaySettings settings);
        EnumImageSettingViewModel ProvideDateFormatViewModel(OverlaySettings settings);
        EnumImageSettingViewModel ProvideTimeFormatViewModel(OverlaySettings settings);
        BoolImageSettingViewModel ProvideShowDateAndTimeViewModel(OverlaySettings settings);
    }
}
