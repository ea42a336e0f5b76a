/*
 * Wraps each parsed focus and zoom setting in a view model through the shared
 * IImageSettingViewModelProvider, pairing it with a localized label and the PTZ changed handler.
 * Each method reads one property of the given FocusAndZoomSettings, so the settings must already
 * be parsed when a view model is requested.
 */
using CameraCompanion.Cameras.ImageSettings.Private.Controls;
using CameraCompanion.Cameras.ImageSettings.Private.SettingTypes;

namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.FocusAndZoom
{
    internal class FocusAndZoomSettingsViewModelsProvider : IFocusAndZoomSettingsViewModelsProvider
    {
        private readonly IPtzImageSettingsChangedHandler ptzImageSettingsChangedHandler;
        private readonly IImageSettingViewModelProvider imageSettingViewModelProvider;

        public FocusAndZoomSettingsViewModelsProvider(IPtzImageSettingsChangedHandler ptzImageSettingsChangedHandler, IImageSettingViewModelProvider imageSettingViewModelProvider)
        {
            this.ptzImageSettingsChangedHandler = ptzImageSettingsChangedHandler;
            this.imageSettingViewModelProvider = imageSettingViewModelProvider;
        }

        public IntegerImageSettingViewModel ProvideZoomViewModel(FocusAndZoomSettings settings)
        {
            // Edits go to the PTZ handler rather than the parameter handler used by the overlay
            // group. The last argument here is false, where the overlay group passes true.
            return imageSettingViewModelProvider.Provide(
                new ImageSettingViewModelParameter<IntegerImageSetting, int?>(ptzImageSettingsChangedHandler,
                    Properties.Resources.FocusAndZoomSetting_Zoom, settings.Zoom, false));
        }

        public IntegerImageSettingViewModel ProvideFocusViewModel(FocusAndZoomSettings settings)
        {
            return imageSettingViewModelProvider.Provide(
                new ImageSettingViewModelParameter<IntegerImageSetting, int?>(ptzImageSettingsChangedHandler,
                    Properties.Resources.FocusAndZoomSetting_Focus, settings.Focus, false));
        }

        public BoolImageSettingViewModel ProvideAutofocusViewModel(FocusAndZoomSettings settings)
        {
            return imageSettingViewModelProvider.Provide(
                new ImageSettingViewModelParameter<BoolImageSetting, bool?>(ptzImageSettingsChangedHandler,
                    Properties.Resources.FocusAndZoomSetting_Autofocus, settings.Autofocus, false));
        }
    }
}
