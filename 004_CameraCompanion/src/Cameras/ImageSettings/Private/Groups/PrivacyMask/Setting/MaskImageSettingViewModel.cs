/*
 * View model for a mask window's position. IsEmpty holds only when x, y, width and height are all
 * 0, as they are when every value is missing.
 */
namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.PrivacyMask.Setting
{
    internal class MaskImageSettingViewModel : ImageSettingViewModel<MaskImageSetting, MaskPosition>,
        IMaskImageSettingViewModel
    {
        public MaskImageSettingViewModel(
            ImageSettingViewModelParameter<MaskImageSetting, MaskPosition> parameter) : base(parameter)
        {
        }

        public bool IsEmpty => Value.X == 0 && Value.Y == 0 && Value.Width == 0 && Value.Height == 0;
    }
}
