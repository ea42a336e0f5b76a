/*
 * Builds DayAndNightSettings from a camera parameter tree. Each of the two settings is first read
 * at the path under the image source's DayNight branch. If that yields an unsupported setting, it
 * is read again at a second path, and the second result is returned whether or not it is
 * supported. For the IR cut filter the second path is in the PTZ branch; for the night threshold
 * it is a Sensor entry of the same image source.
 */
namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.DayAndNight
{
    using Axis.Core.Contracts;
    using Axis.Vapix;
    using Axis.Vapix.Param.ParameterDefinitions;
    using Parameter = Axis.Core.Contracts.Parameter;

    using CameraCompanion.Cameras.ImageSettings.Private.GroupInfo;

    internal class DayAndNightSettingsParser : IImageSettingsGroupParser<DayAndNightSettings>
    {
        private readonly IImageSettingsParser imageSettingsParser;

        private readonly IDayAndNightParameterPaths parameterPaths;

        public DayAndNightSettingsParser(
            IImageSettingsParser imageSettingsParser,
            IDayAndNightParameterPaths parameterPaths)
        {
            this.imageSettingsParser = imageSettingsParser;
            this.parameterPaths = parameterPaths;
        }

        public DayAndNightSettings Parse(
            ParameterTree parameterTree,
            ImageIndex imageIndex,
            ImageSourceIndex imageSourceIndex,
            IGroupInfoCache groupInfoCache)
        {
            // Only the tree is checked, and this happens before any path is built.
            Parameter.RequiresNotNull(parameterTree);

            // The argument order follows the DayAndNightSettings constructor: filter first, then
            // threshold.
            return new DayAndNightSettings(
                ParseIrCutFilter(parameterTree, imageSourceIndex),
                ParseNightThreshold(parameterTree, imageSourceIndex));
        }

        /// <summary>
        /// For example, with image source index 0, the parser first tries
        /// ImageSource.I0.DayNight.IrCutFilter. If that entry is unsupported, it reads
        /// PTZ.Various.V1.IrCutFilter.
        /// </summary>
        private SettingTypes.EnumImageSetting ParseIrCutFilter(ParameterTree parameterTree,
            ImageSourceIndex imageSourceIndex)
        {
            var fixedCameraIrCutFilter = imageSettingsParser.ParseEnumImageSetting(
            parameterTree,
            parameterPaths.GetFixedCamerasIrCutFilterParameterPath(imageSourceIndex));

            if (!fixedCameraIrCutFilter.IsSupported)
            {
                return imageSettingsParser.ParseEnumImageSetting(
                    parameterTree,
                    parameterPaths.GetPtzCamerasIrCutFilterParameterPath(imageSourceIndex));
            }

            return fixedCameraIrCutFilter;
        }

        /// <summary>
        /// The fallback here is ImageSource.I{n}.Sensor.DayNightShiftLevel, built by hand in the
        /// path provider, rather than a PTZ entry.
        /// </summary>
        private SettingTypes.IntegerImageSetting ParseNightThreshold(ParameterTree parameterTree,
            ImageSourceIndex imageSourceIndex)
        {
            var fixedCameraSensitivity = imageSettingsParser.ParseIntegerImageSetting(
            parameterTree,
            parameterPaths.GetFixedCamerasNightThresholdParameterPath(imageSourceIndex));

            if (!fixedCameraSensitivity.IsSupported)
            {
                return imageSettingsParser.ParseIntegerImageSetting(
                    parameterTree,
                    parameterPaths.GetPtzCamerasNightThresholdParameterPath(imageSourceIndex));
            }

            return fixedCameraSensitivity;
        }
    }

}
