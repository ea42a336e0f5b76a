/*
 * Declares the factory for privacy mask view models. The color view model is built from the
 * group's privacy mask settings. The name, enabled and mask view models are each built from a
 * single mask window's settings.
 */
using CameraCompanion.Cameras.ImageSettings.Private.Controls;
using CameraCompanion.Cameras.ImageSettings.Private.Groups.PrivacyMask.Setting;

namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.PrivacyMask
{
    internal interface IPrivacyMaskViewModelsProvider
    {
        EnumImageSettingViewModel ProvideColorViewModel(PrivacyMaskSettings setting);

        StringImageSettingViewModel ProvideNameViewModel(MaskWindowSettings setting);

        BoolImageSettingViewModel ProvideIsEnabledViewModel(MaskWindowSettings setting);

        MaskImageSettingViewModel ProvideImageSettingViewModel(MaskWindowSettings settings);
    }
}
