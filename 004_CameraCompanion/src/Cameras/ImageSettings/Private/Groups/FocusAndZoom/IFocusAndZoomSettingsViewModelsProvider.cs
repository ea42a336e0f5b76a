/*
 * Builds integer view models for zoom and focus and a bool view model for autofocus from one
 * FocusAndZoomSettings.
 */
using CameraCompanion.Cameras.ImageSettings.Private.Controls;

namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.FocusAndZoom
{
    internal interface IFocusAndZoomSettingsViewModelsProvider
    {
        IntegerImageSettingViewModel ProvideZoomViewModel(FocusAndZoomSettings settings);
        IntegerImageSettingViewModel ProvideFocusViewModel(FocusAndZoomSettings settings);
        BoolImageSettingViewModel ProvideAutofocusViewModel(FocusAndZoomSettings settings);
    }
}
