/*
 * Builds an AppearanceSettings snapshot from a camera parameter tree. Parse reads saturation,
 * contrast, brightness, sharpness and white balance keyed by the image source index, and
 * orientation keyed by the image index. Each read goes through the shared image settings parser,
 * using a path from the current path provider. The four integer settings also have a legacy path:
 * when the current path yields an unsupported setting, the same tree is read again at the legacy
 * path. White balance and orientation are read once, with no fallback.
 */
namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.Appearance
{
    using Axis.Core.Contracts;
    using Axis.Vapix;
    using Axis.Vapix.Param.ParameterDefinitions;
    using Parameter = Axis.Core.Contracts.Parameter;

    using CameraCompanion.Cameras.ImageSettings.Private.GroupInfo;

    internal class AppearanceSettingsParser : IImageSettingsGroupParser<AppearanceSettings>
    {
        /// <summary>
        /// Performs the actual per-path parsing; every setting in this class goes through it.
        /// </summary>
        private readonly IImageSettingsParser imageSettingsParser;
        /// <summary>
        /// Current paths, tried first for every setting.
        /// </summary>
        private readonly IAppearanceParameterPaths parameterPaths;
        /// <summary>
        /// Older paths, consulted only for the four integer settings and only after the current
        /// path comes back unsupported.
        /// </summary>
        private readonly ILegacyAppearanceParameterPaths legacyParameterPaths;

        public AppearanceSettingsParser(
            IImageSettingsParser imageSettingsParser,
            IAppearanceParameterPaths parameterPaths,
            ILegacyAppearanceParameterPaths legacyParameterPaths)
        {
            this.imageSettingsParser = imageSettingsParser;
            this.parameterPaths = parameterPaths;
            this.legacyParameterPaths = legacyParameterPaths;
        }

        /// <summary>
        /// The argument order must match the AppearanceSettings constructor: saturation, contrast,
        /// brightness, sharpness, white balance, orientation. Orientation is the only setting
        /// addressed by imageIndex; all others use imageSourceIndex.
        /// </summary>
        public AppearanceSettings Parse(
            ParameterTree parameterTree,
            ImageIndex imageIndex,
            ImageSourceIndex imageSourceIndex,
            IGroupInfoCache groupInfoCache)
        {
            // Only the tree is checked, and this happens before any path lookup or parse.
            Parameter.RequiresNotNull(parameterTree);

            return new AppearanceSettings(
                ParseSaturation(parameterTree, imageSourceIndex),
                ParseContrast(parameterTree, imageSourceIndex),
                ParseBrightness(parameterTree, imageSourceIndex),
                ParseSharpness(parameterTree, imageSourceIndex),
                ParseWhiteBalance(parameterTree, imageSourceIndex),
                ParseOrientation(parameterTree, imageIndex));
        }

        /// <summary>
        /// For saturation, the current path ends in Sensor.ColorLevel and the legacy path ends in
        /// Video.Saturation, so the two entries differ in name as well as branch.
        /// </summary>
        private SettingTypes.IntegerImageSetting ParseSaturation(ParameterTree parameterTree,
            ImageSourceIndex imageSourceIndex)
            => ParseIntegerImageSetting(
                parameterTree,
                parameterPaths.GetSaturationParameterPath(imageSourceIndex),
                legacyParameterPaths.GetSaturationParameterPath(imageSourceIndex));

        private SettingTypes.IntegerImageSetting ParseContrast(ParameterTree parameterTree,
            ImageSourceIndex imageSourceIndex)
            => ParseIntegerImageSetting(
                parameterTree,
                parameterPaths.GetContrastParameterPath(imageSourceIndex),
                legacyParameterPaths.GetContrastParameterPath(imageSourceIndex));

        private SettingTypes.IntegerImageSetting ParseBrightness(ParameterTree parameterTree,
            ImageSourceIndex imageSourceIndex)
            => ParseIntegerImageSetting(
                parameterTree,
                parameterPaths.GetBrightnessParameterPath(imageSourceIndex),
                legacyParameterPaths.GetBrightnessParameterPath(imageSourceIndex));

        private SettingTypes.IntegerImageSetting ParseSharpness(ParameterTree parameterTree,
            ImageSourceIndex imageSourceIndex)
            => ParseIntegerImageSetting(
                parameterTree,
                parameterPaths.GetSharpnessParameterPath(imageSourceIndex),
                legacyParameterPaths.GetSharpnessParameterPath(imageSourceIndex));

        /// <summary>
        /// No legacy path exists for white balance, so an unsupported result from the current path
        /// is returned unchanged.
        /// </summary>
        private SettingTypes.EnumImageSetting ParseWhiteBalance(ParameterTree parameterTree,
            ImageSourceIndex imageSourceIndex)
            => imageSettingsParser.ParseEnumImageSetting(
                parameterTree,
                parameterPaths.GetWhiteBalanceParameterPath(imageSourceIndex));

        /// <summary>
        /// Orientation comes from the image branch rather than the image source branch, which is
        /// why it takes an ImageIndex.
        /// </summary>
        private SettingTypes.EnumImageSetting ParseOrientation(ParameterTree parameterTree, ImageIndex imageIndex)
            => imageSettingsParser.ParseEnumImageSetting(
                parameterTree,
                parameterPaths.GetOrientationParameterPath(imageIndex));

        /// <summary>
        /// Shared fallback for the integer settings. For example, if a camera's tree lacks
        /// Sensor.Contrast but has Video.Contrast, the first parse reports IsSupported false and
        /// the second parse reads the Video entry. If neither entry is supported, the legacy result
        /// is returned as is.
        /// </summary>
        private SettingTypes.IntegerImageSetting ParseIntegerImageSetting(
            ParameterTree parameterTree,
            string parameterPath,
            string legacyParameterPath)
        {
            var setting = imageSettingsParser.ParseIntegerImageSetting(
                parameterTree,
                parameterPath);

            // The current path wins whenever it is supported, even if the legacy path is also
            // present in the tree.
            if (!setting.IsSupported)
            {
                return imageSettingsParser.ParseIntegerImageSetting(
                    parameterTree,
                    legacyParameterPath);

            }

            return setting;
        }
    }
}
