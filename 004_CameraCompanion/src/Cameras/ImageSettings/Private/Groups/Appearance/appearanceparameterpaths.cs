/*
 * Builds the current parameter paths for the six appearance settings. Saturation, contrast,
 * brightness, sharpness and white balance sit in the Sensor branch of the image source.
 * Orientation is the Rotation entry in the Appearance branch of the image and is keyed by image
 * index. The parser pairs the first four with fallbacks from LegacyAppearanceParameterPaths.
 */
namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.Appearance
{
    using System.Collections.Generic;

    using Axis.Vapix;
    using Parameters = Axis.Vapix.Parameters;

    internal class AppearanceParameterPaths : IAppearanceParameterPaths
    {
        /// <summary>
        /// Returns all six paths in the order the parser passes them to AppearanceSettings. Only
        /// orientation uses imageIndex.
        /// </summary>
        public IReadOnlyList<string> GetAllParameterPaths(
            ImageIndex imageIndex,
            ImageSourceIndex imageSourceIndex)
            => new List<string>
               {
                   GetSaturationParameterPath(imageSourceIndex),
                   GetContrastParameterPath(imageSourceIndex),
                   GetBrightnessParameterPath(imageSourceIndex),
                   GetSharpnessParameterPath(imageSourceIndex),
                   GetWhiteBalanceParameterPath(imageSourceIndex),
                   GetOrientationParameterPath(imageIndex),
               }.AsReadOnly();

        /// <summary>
        /// Saturation is stored under ColorLevel, not under an entry named Saturation.
        /// </summary>
        public string GetSaturationParameterPath(ImageSourceIndex imageSourceIndex)
            => Parameters.ImageSource.I((int)imageSourceIndex).Sensor.ColorLevel;

        public string GetContrastParameterPath(ImageSourceIndex imageSourceIndex)
            => Parameters.ImageSource.I((int)imageSourceIndex).Sensor.Contrast;

        public string GetBrightnessParameterPath(ImageSourceIndex imageSourceIndex)
            => Parameters.ImageSource.I((int)imageSourceIndex).Sensor.Brightness;

        public string GetSharpnessParameterPath(ImageSourceIndex imageSourceIndex)
            => Parameters.ImageSource.I((int)imageSourceIndex).Sensor.Sharpness;

        public string GetWhiteBalanceParameterPath(ImageSourceIndex imageSourceIndex)
            => Parameters.ImageSource.I((int)imageSourceIndex).Sensor.WhiteBalance;

        /// <summary>
        /// With image index 1, for example, this gives the Rotation entry under Image I1,
        /// independent of the image source index.
        /// </summary>
        public string GetOrientationParameterPath(ImageIndex imageIndex)
            => Parameters.Image.I((int)imageIndex).Appearance.Rotation;
    }
}
