/*
 * Names the parameter paths of the appearance settings. Saturation, contrast, brightness,
 * sharpness and white balance are keyed by image source, while orientation is keyed by image
 * index.
 */
namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.Appearance
{
    internal interface IAppearanceParameterPaths : IImageSettingsParameterPaths
    {
        string GetSaturationParameterPath(ImageSourceIndex imageSourceIndex);
        string GetContrastParameterPath(ImageSourceIndex imageSourceIndex);
        string GetBrightnessParameterPath(ImageSourceIndex imageSourceIndex);
        string GetSharpnessParameterPath(ImageSourceIndex imageSourceIndex);
        string GetWhiteBalanceParameterPath(ImageSourceIndex imageSourceIndex);
        string GetOrientationParameterPath(ImageIndex imageIndex);
    }
}
