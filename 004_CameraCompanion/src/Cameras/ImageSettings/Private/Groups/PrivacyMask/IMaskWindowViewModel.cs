/*
 * Declares what the UI binds to for one privacy mask window. It exposes the window's editable
 * settings, a settable selection flag and a command named for deleting it.
 */
using System.Windows.Input;
using CameraCompanion.Cameras.ImageSettings.Private.Controls;

namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.PrivacyMask
{
    internal interface IMaskWindowViewModel
    {
        bool IsSelected { get; set; }

        MaskIndex MaskIndex { get; }

        StringImageSettingViewModel Name { get; }

        BoolImageSettingViewModel IsEnabled { get; }

        MaskPositionViewModel Position { get; }

        Resolution NativeResolution { get; }

        ICommand DeleteMaskWindowCommand { get; }
    }
}
