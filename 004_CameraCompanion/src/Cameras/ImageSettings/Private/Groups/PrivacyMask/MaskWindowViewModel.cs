/*
 * Presents one privacy mask window to the UI. It copies the index and reference resolution from
 * the settings, takes the name, enable and position setting view models from the provider, and
 * wraps the position in a MaskPositionViewModel whose fallback is the factory's default rectangle.
 * The delete command is supplied by the caller.
 */
namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.PrivacyMask
{
    using System.Windows.Input;
    using Axis.UI.Mvvm;
    using Controls;

    class MaskWindowViewModel : ViewModelBase, IMaskWindowViewModel
    {
        public MaskWindowViewModel(
            MaskWindowSettings maskWindowSettings,
            ICommand deleteMaskWindowCommand,
            IPrivacyMaskViewModelsProvider privacyMaskViewModelsProvider,
            IMaskWindowFactory maskWindowFactory)
        {
            NativeResolution = maskWindowSettings.ReferenceResolution;
            MaskIndex = maskWindowSettings.MaskIndex;
            Name = privacyMaskViewModelsProvider.ProvideNameViewModel(maskWindowSettings);
            IsEnabled = privacyMaskViewModelsProvider.ProvideIsEnabledViewModel(maskWindowSettings);
            // The default rectangle comes from the same reference resolution the mask's values
            // use, so a mask with no position starts centred in that frame.
            var defaultPosition = maskWindowFactory.CreateDefaultMaskPosition(maskWindowSettings.ReferenceResolution);
            // IsEnabled has to be assigned first, because the position view model subscribes to
            // its changes in its constructor.
            Position = new MaskPositionViewModel(IsEnabled,
                privacyMaskViewModelsProvider.ProvideImageSettingViewModel(maskWindowSettings),
                defaultPosition);
            DeleteMaskWindowCommand = deleteMaskWindowCommand;
        }

        public bool IsSelected
        {
            get => Get<bool>();
            set => Set(value);
        }

        public MaskIndex MaskIndex { get; }

        public StringImageSettingViewModel Name { get; }

        public BoolImageSettingViewModel IsEnabled { get; }

        public MaskPositionViewModel Position { get; }

        public Resolution NativeResolution { get; }

        public ICommand DeleteMaskWindowCommand { get; }
    }
}
