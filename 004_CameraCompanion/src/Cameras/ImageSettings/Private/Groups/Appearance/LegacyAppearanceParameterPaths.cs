/*
 * Supplies the older Video-branch parameter paths for saturation, contrast, brightness and
 * sharpness, each placed under the image source whose index is cast to int.
 * AppearanceSettingsParser reads these only when the matching Sensor-branch path yields an
 * unsupported setting. White balance and orientation have no legacy counterpart here.
 */
namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.Appearance
{
    using System.Collections.Generic;

    using Axis.Vapix;
    using Parameters = Axis.Vapix.Parameters;

    internal class LegacyAppearanceParameterPaths : ILegacyAppearanceParameterPaths
    {
        /// <summary>
        /// Lists the same four paths the getters below return, in the same order.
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
               }.AsReadOnly();

        /// <summary>
        /// Index 2, for example, places the Video.Saturation entry under image source I2.
        /// </summary>
        public string GetSaturationParameterPath(ImageSourceIndex imageSourceIndex)
            => Parameters.ImageSource.I((int)imageSourceIndex).Video.Saturation;

        public string GetContrastParameterPath(ImageSourceIndex imageSourceIndex)
            => Parameters.ImageSource.I((int)imageSourceIndex).Video.Contrast;

        public string GetBrightnessParameterPath(ImageSourceIndex imageSourceIndex)
            => Parameters.ImageSource.I((int)imageSourceIndex).Video.Brightness;

        public string GetSharpnessParameterPath(ImageSourceIndex imageSourceIndex)
            => Parameters.ImageSource.I((int)imageSourceIndex).Video.Sharpness;
    }
}
