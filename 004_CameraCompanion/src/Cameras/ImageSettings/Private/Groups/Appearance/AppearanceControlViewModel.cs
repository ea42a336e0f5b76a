/*
 * Presents the appearance group of image settings as bindable view models. The base class receives
 * the group parameters and the parser. The constructor then asks the provider for one view model
 * per setting, handing each call the ImageSettings value exposed by the base class. The six
 * results are kept as read-only properties: four integer settings and two enumerated ones, white
 * balance and orientation.
 */
namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.Appearance
{
    using CameraCompanion.Cameras.ImageSettings.Private.Controls;
    using CameraCompanion.Properties;

    using static CameraCompanion.Cameras.ImageSettings.Private.ImageSettingsGroup;

    internal class AppearanceControlViewModel : ImageSettingsGroupViewModelBase<AppearanceSettings>
    {
        public AppearanceControlViewModel(
            ImageSettingsGroupParameters groupParameters,
            AppearanceSettingsParser appearanceSettingsParser,
            IAppearanceSettingsViewModelsProvider viewModelProvider)
                    : base(groupParameters, appearanceSettingsParser)
        {
            // The base constructor has already run when this body starts, so ImageSettings is
            // available here. All six provider calls receive that same settings object.
            Saturation = viewModelProvider.ProvideSaturationViewModel(ImageSettings);
            Contrast = viewModelProvider.ProvideContrastViewModel(ImageSettings);
            Brightness = viewModelProvider.ProvideBrightnessViewModel(ImageSettings);
            Sharpness = viewModelProvider.ProvideSharpnessViewModel(ImageSettings);
            WhiteBalance = viewModelProvider.ProvideWhiteBalanceViewModel(ImageSettings);
            Orientation = viewModelProvider.ProvideOrientationViewModel(ImageSettings);
        }

        /// <summary>
        /// Name is the localized caption shown for the group. ImageSettingsGroup resolves
        /// Appearance through the static import of ImageSettingsGroup at the top of the file.
        /// </summary>
        public override string Name => Resources.ImageSettings_Appearance;
        public override ImageSettingsGroup ImageSettingsGroup => Appearance;

        public IntegerImageSettingViewModel Saturation { get; }
        public IntegerImageSettingViewModel Contrast { get; }
        public IntegerImageSettingViewModel Brightness { get; }
        public IntegerImageSettingViewModel Sharpness { get; }
        public EnumImageSettingViewModel WhiteBalance { get; }
        public EnumImageSettingViewModel Orientation { get; }
    }
}
