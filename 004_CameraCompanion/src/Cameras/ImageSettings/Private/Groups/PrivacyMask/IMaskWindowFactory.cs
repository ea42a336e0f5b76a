/*
 * Declares how default mask window settings and a default mask position are built, each from the
 * camera's native resolution.
 */
namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.PrivacyMask
{
    internal interface IMaskWindowFactory
    {
        MaskWindowSettings CreateDefaultMaskWindowSettings(ImageIndex imageIndex, MaskIndex maskIndex, Resolution nativeResolution);

        MaskPosition CreateDefaultMaskPosition(Resolution nativeResolution);
    }
}
