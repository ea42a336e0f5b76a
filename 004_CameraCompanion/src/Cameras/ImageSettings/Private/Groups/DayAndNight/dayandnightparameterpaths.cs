/*
 * Builds the four parameter paths the day and night parser reads. For both the IR cut filter and
 * the night threshold there is a primary path under the image source's DayNight branch and a
 * fallback path.
 */
namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.DayAndNight
{
    using System.Collections.Generic;

    using Axis.Vapix;
    using Parameters = Axis.Vapix.Parameters;

    using static System.FormattableString;

    internal class DayAndNightParameterPaths : IDayAndNightParameterPaths
    {
        /// <summary>
        /// The list pairs each primary path with its fallback: filter primary, filter fallback,
        /// threshold primary, threshold fallback.
        /// </summary>
        public IReadOnlyList<string> GetAllParameterPaths(
            ImageIndex imageIndex,
            ImageSourceIndex imageSourceIndex)
            => new List<string>
               {
                   GetFixedCamerasIrCutFilterParameterPath(imageSourceIndex),
                   GetPtzCamerasIrCutFilterParameterPath(imageSourceIndex),
                   GetFixedCamerasNightThresholdParameterPath(imageSourceIndex),
                   GetPtzCamerasNightThresholdParameterPath(imageSourceIndex)
               }.AsReadOnly();

        public string GetFixedCamerasIrCutFilterParameterPath(ImageSourceIndex imageSourceIndex)
            => Parameters.ImageSource.I((int)imageSourceIndex).DayNight.IrCutFilter;

        /// <summary>
        /// The PTZ branch is numbered one above the image source index; for example, image source 0
        /// gives PTZ.Various.V1.IrCutFilter.
        /// </summary>
        public string GetPtzCamerasIrCutFilterParameterPath(ImageSourceIndex imageSourceIndex)
            => Parameters.PTZ.Various.V((int)imageSourceIndex + 1).IrCutFilter;

        public string GetFixedCamerasNightThresholdParameterPath(ImageSourceIndex imageSourceIndex)
            => Parameters.ImageSource.I((int)imageSourceIndex).DayNight.ShiftLevel;

        /// <summary>
        /// Unlike the other getters, this path is built from an interpolated string formatted with
        /// the invariant culture, naming the DayNightShiftLevel entry in the Sensor branch of the
        /// same image source.
        /// </summary>
        public string GetPtzCamerasNightThresholdParameterPath(ImageSourceIndex imageSourceIndex)
            => Invariant($"ImageSource.I{imageSourceIndex}.Sensor.DayNightShiftLevel");
    }
}
