/*
 * Builds the view models shown for privacy mask settings. Each method wraps one setting in an
 * ImageSettingViewModelParameter, together with the shared change handler and a localized label,
 * and passes it to the generic view model provider. The color comes from the group-wide settings.
 * Name, enabled state and position are built for each mask window.
 */
using CameraCompanion.Cameras.ImageSettings.Private.Controls;

namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.PrivacyMask
{
    internal class PrivacyMaskViewModelsProvider : IPrivacyMaskViewModelsProvider
    {
        private readonly IParamImageSettingsChangedHandler paramImageSettingsChangedHandler;
        private readonly IImageSettingViewModelProvider imageSettingViewModelProvider;

        public PrivacyMaskViewModelsProvider(IParamImageSettingsChangedHandler paramImageSettingsChangedHandler,
            IImageSettingViewModelProvider imageSettingViewModelProvider)
        {
            this.paramImageSettingsChangedHandler = paramImageSettingsChangedHandler;
            this.imageSettingViewModelProvider = imageSettingViewModelProvider;
        }

        public EnumImageSettingViewModel ProvideColorViewModel(PrivacyMaskSettings setting)
        {
            return imageSettingViewModelProvider.Provide(new ImageSettingViewModelParameter<SettingTypes.EnumImageSetting, string>(
                paramImageSettingsChangedHandler, Properties.Resources.PrivacyMaskSettings_MaskWindowColor, setting.Color));
        }

        public StringImageSettingViewModel ProvideNameViewModel(MaskWindowSettings setting)
        {
            return imageSettingViewModelProvider.Provide(new ImageSettingViewModelParameter<SettingTypes.StringImageSetting, string>(
                paramImageSettingsChangedHandler, Properties.Resources.PrivacyMaskSettings_MaskWindowName, setting.Name));
        }

        public BoolImageSettingViewModel ProvideIsEnabledViewModel(MaskWindowSettings setting)
        {
            return imageSettingViewModelProvider.Provide(new ImageSettingViewModelParameter<
                SettingTypes.BoolImageSetting, bool?>(paramImageSettingsChangedHandler, Properties.Resources.PrivacyMaskSettings_UseMaskWindow, setting.IsEnabled));
        }

        /// <summary>
        /// The x, y, width and height settings are merged into a new MaskImageSetting on each call.
        /// The view model therefore edits them as a single MaskPosition, and that setting's
        /// collection holds all four parameters.
        /// </summary>
        public Setting.MaskImageSettingViewModel ProvideImageSettingViewModel(MaskWindowSettings settings)
        {
            return imageSettingViewModelProvider.Provide(new ImageSettingViewModelParameter<Setting.MaskImageSetting, MaskPosition>(
                paramImageSettingsChangedHandler, Properties.Resources.PrivacyMaskSettings_Position, new Setting.MaskImageSetting(settings.PositionX, settings.PositionY, settings.Width, settings.Height)));
        }
    }
}
