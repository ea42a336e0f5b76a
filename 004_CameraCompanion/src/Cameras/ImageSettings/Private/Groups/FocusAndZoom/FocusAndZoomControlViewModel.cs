/*
 * View model for the focus and zoom group. The base class is given the group parameters and the
 * parser, and the view model provider wraps the parsed zoom, focus and autofocus settings into
 * three view models that the control binds to. Whether the group is shown depends on a feature
 * toggle as well as on the base support check.
 */
using CameraCompanion.Cameras.ImageSettings.Private.Controls;
using CameraCompanion.Cameras.ImageSettings.Private.SettingTypes;
using Common.FeatureToggling;

namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.FocusAndZoom
{
    internal class FocusAndZoomControlViewModel : ImageSettingsGroupViewModelBase<FocusAndZoomSettings>
    {
        private readonly IFeatureToggleService featureToggleService;

        public FocusAndZoomControlViewModel(ImageSettingsGroupParameters groupParameters,
            IFocusAndZoomSettingsViewModelsProvider provider, FocusAndZoomSettingsParser settingsParser,
            IFeatureToggleService featureToggleService)
                : base(groupParameters, settingsParser)
        {
            this.featureToggleService = featureToggleService;
            Zoom = provider.ProvideZoomViewModel(ImageSettings);
            Focus = provider.ProvideFocusViewModel(ImageSettings);
            Autofocus = provider.ProvideAutofocusViewModel(ImageSettings);
        }

        public override string Name => Properties.Resources.ImageSettings_FocusAndZoom;

        public override ImageSettingsGroup ImageSettingsGroup => ImageSettingsGroup.FocusZoom;

        public IntegerImageSettingViewModel Zoom { get; }

        public IntegerImageSettingViewModel Focus { get; }

        public BoolImageSettingViewModel Autofocus { get; }

        /// <summary>
        /// The toggle is checked first, so when it is off the base support check is not evaluated
        /// at all.
        /// </summary>
        public override bool IsSupported => featureToggleService.ImageSettingsFocusZoomEnabled && base.IsSupported;
    }
}
