/*
 * A view model for image settings whose value is a nullable bool; the base class supplies all
 * behaviour, and this type only fixes the type arguments.
 */
using CameraCompanion.Cameras.ImageSettings.Private.SettingTypes;

namespace CameraCompanion.Cameras.ImageSettings.Private.Controls
{
    internal class BoolImageSettingViewModel :
        ImageSettingViewModel<BoolImageSetting, bool?>
    {
        public BoolImageSettingViewModel(
            ImageSettingViewModelParameter<BoolImageSetting, bool?> parameter) :
            base(parameter)
        {
        }
    }
}
