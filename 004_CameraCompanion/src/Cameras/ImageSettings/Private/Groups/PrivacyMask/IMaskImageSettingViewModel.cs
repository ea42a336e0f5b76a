/*
 * Declares the view model for a privacy mask position setting. It adds change notification and an
 * emptiness flag to the typed and bindable setting interfaces.
 */
using System.ComponentModel;
using CameraCompanion.Cameras.ImageSettings.Private.SettingTypes;

namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.PrivacyMask
{
    internal interface IMaskImageSettingViewModel : IImageSettingViewModel<MaskPosition>, IBindableImageSettingViewModel
    {
        event PropertyChangedEventHandler PropertyChanged;

        bool IsEmpty { get; }
    }
}
