/*
 * Creates the view model for one image setting, with one Provide overload per setting kind. Each
 * parameter pairs a setting type with its value type: a nullable bool or int, a string for enum
 * and text settings, and MaskPosition for masks.
 */
using CameraCompanion.Cameras.ImageSettings.Private.Groups.PrivacyMask;
using CameraCompanion.Cameras.ImageSettings.Private.Groups.PrivacyMask.Setting;
using CameraCompanion.Cameras.ImageSettings.Private.SettingTypes;

namespace CameraCompanion.Cameras.ImageSettings.Private.Controls
{
    internal interface IImageSettingViewModelProvider
    {
        BoolImageSettingViewModel Provide(ImageSettingViewModelParameter<BoolImageSetting, bool?> parameter);
        EnumImageSettingViewModel Provide(ImageSettingViewModelParameter<EnumImageSetting, string> parameter);
        IntegerImageSettingViewModel Provide(ImageSettingViewModelParameter<IntegerImageSetting, int?> parameter);
        StringImageSettingViewModel Provide(ImageSettingViewModelParameter<StringImageSetting, string> parameter);
        MaskImageSettingViewModel Provide(ImageSettingViewModelParameter<MaskImageSetting, MaskPosition> parameter);
    }
}
