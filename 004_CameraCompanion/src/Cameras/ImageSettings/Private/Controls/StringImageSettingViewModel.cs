using CameraCompanion.Cameras.ImageSettings.Private.SettingTypes;

namespace CameraCompanion.Cameras.ImageSettings.Private.Controls
{
    /// <summary>
    /// Adds nothing to the base view model; exists so text settings get their own type.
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
