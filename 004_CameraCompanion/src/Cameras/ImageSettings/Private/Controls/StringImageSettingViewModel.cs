using CameraCompanion.Cameras.ImageSettings.Private.SettingTypes;

namespace CameraCompanion.Cameras.ImageSettings.Private.Controls
{
    /// <summary>
    /// Adds nothing to the base view model; exists so text settings get their own type.
    /// Binds the generic image-setting view model to settings whose value is a plain string; all
    /// behaviour comes from the base class.
    /// </summary>
    internal class StringImageSettingViewModel : ImageSettingViewModel<StringImageSetting, string>
    {
        public StringImageSettingViewModel(
            ImageSettingViewModelParameter<StringImageSetting, string> parameter)
            : base(parameter)
        {
        }
    }
}
