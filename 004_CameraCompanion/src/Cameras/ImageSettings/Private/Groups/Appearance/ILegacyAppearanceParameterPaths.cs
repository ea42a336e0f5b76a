/*
 * Has the same four paths keyed by image source as the appearance paths, but no white balance or
 * orientation; both extend the shared all-paths interface.
 */
namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.Appearance
{
    internal interface ILegacyAppearanceParameterPaths : IImageSettingsParameterPaths
    {
        string GetSaturationParameterPath(ImageSourceIndex imageSourceIndex);
        string GetContrastParameterPath(ImageSourceIndex imageSourceIndex);
        string GetBrightnessParameterPath(ImageSourceIndex imageSourceIndex);
        string GetSharpnessParameterPath(ImageSourceIndex imageSourceIndex);
    }
}
