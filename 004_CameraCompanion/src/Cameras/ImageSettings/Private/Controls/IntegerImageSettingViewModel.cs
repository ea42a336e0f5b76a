/*
 * A view model for integer image settings that copies the setting's bounds into bindable
 * properties when it is constructed.
 */
using CameraCompanion.Cameras.ImageSettings.Private.SettingTypes;

namespace CameraCompanion.Cameras.ImageSettings.Private.Controls
{
    internal class IntegerImageSettingViewModel : ImageSettingViewModel<IntegerImageSetting, int?>
    {
        public IntegerImageSettingViewModel(
            ImageSettingViewModelParameter<IntegerImageSetting, int?> parameter)
            : base(parameter)
        {
            // The bounds are read once, so later changes to the setting object's minimum or
            // maximum are not reflected unless these properties are set again.
            MinimumValue = parameter.ImageSetting.MinimumValue;
            MaximumValue = parameter.ImageSetting.MaximumValue;
        }

        public int? MinimumValue
        {
            get => Get<int?>();
            set => Set(value);
        }

        public int? MaximumValue
        {
            get => Get<int?>();
            set => Set(value);
        }
    }
}
