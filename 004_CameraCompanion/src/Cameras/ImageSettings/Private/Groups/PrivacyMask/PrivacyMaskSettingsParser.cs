/*
 * Builds PrivacyMaskSettings for one image from a camera parameter tree. The resolution comes from
 * the cached group info, or otherwise from the resolution parameter, and that one value is passed
 * to every mask window. Mask windows are found by scanning parameter names for numbered M
 * segments. Each index is then read field by field through the shared image settings parser and
 * the path provider. Color, the maximum mask count and the support flag are read independently of
 * the windows.
 */
using System.Collections.Generic;
using System.Linq;
using Axis.Vapix.Param.ParameterDefinitions;
using CameraCompanion.Cameras.ImageSettings.Private.GroupInfo;
using Common.Extensions;
using static System.FormattableString;

namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.PrivacyMask
{
    internal class PrivacyMaskSettingsParser : IImageSettingsGroupParser<PrivacyMaskSettings>
    {
        /// <summary>
        /// Separates the several resolutions that one parameter value may list.
        /// </summary>
        private const char ResolutionSeparator = ',';
        /// <summary>
        /// Returned when the camera has no value for the maximum mask count.
        /// </summary>
        private const int DefaultNumberOfMaskWindows = 3;

        private readonly IImageSettingsParser imageSettingsParser;
        private readonly IPrivacyMaskParameterPaths privacyMaskParameterPaths;

        public PrivacyMaskSettingsParser(IImageSettingsParser imageSettingsParser,
            IPrivacyMaskParameterPaths privacyMaskParameterPaths)
        {
            this.imageSettingsParser = imageSettingsParser;
            this.privacyMaskParameterPaths = privacyMaskParameterPaths;
        }

        public PrivacyMaskSettings Parse(ParameterTree parameterTree, ImageIndex imageIndex, ImageSourceIndex imageSourceIndex,
            IGroupInfoCache groupInfoCache)
        {
            // A null cached resolution falls back to the parameter tree, which throws
            // ImageSettingsParseException when no resolution there parses.
            var resolution = groupInfoCache.GetInfo<GroupInfo.PrivacyMaskGroupInfo>().PrivacyMaskResolution ??
                             ParseNativeResolution(parameterTree, imageIndex);
            return new PrivacyMaskSettings(resolution, ParseColor(parameterTree, imageIndex),
                ParseMaskWindows(parameterTree, imageIndex, resolution),
                ParseMaxNumberOfPrivacyMasks(parameterTree), ParseIsSupported(parameterTree));
        }

        private SettingTypes.EnumImageSetting ParseColor(ParameterTree parameterTree, ImageIndex imageIndex)
        {
            return imageSettingsParser.ParseEnumImageSetting(parameterTree, privacyMaskParameterPaths.GetColorParameterPath(imageIndex));
        }

        private IReadOnlyList<MaskWindowSettings> ParseMaskWindows(ParameterTree parameterTree, ImageIndex imageIndex, Resolution nativeResolution)
        {
            // Example with image index 0: the names Image.I0.Overlay.MaskWindows.M2.Name,
            // Image.I0.Overlay.MaskWindows.M2.Width and Image.I0.Overlay.MaskWindows.M10.Enabled
            // are split into segments. The segments starting with M are MaskWindows, M2, M2 and
            // M10. Dropping the first letter gives askWindows, 2, 2 and 10. The text askWindows
            // fails uint parsing and is dropped, and Distinct leaves 2 and 10, each parsed into
            // one window.
            return parameterTree.Parameters(Invariant($"Image.I{imageIndex}.Overlay.MaskWindows.M"))
                                .SelectMany(parameter => parameter.FullName.Split('.'))
                                .Where(parammeterGroup => parammeterGroup.First() == 'M')
                                .Select(parameterGroup => parameterGroup.Substring(1))
                                .Select(TryParseUint).Where(integer => integer.HasValue).Select(integer => integer.Value)
                                .Distinct()
                                .Select(maskIndex => ParseMaskWindow(parameterTree, imageIndex, (MaskIndex) maskIndex, nativeResolution))
                                .ToReadOnlyList();
        }

        /// <summary>
        /// Every field is read from its own path for this mask index, while the resolution is the
        /// same for all windows.
        /// </summary>
        private MaskWindowSettings ParseMaskWindow(ParameterTree parameterTree, ImageIndex imageIndex, MaskIndex maskIndex, Resolution nativeResolution)
        {
            return new MaskWindowSettings(maskIndex,
                ParseName(parameterTree, imageIndex, maskIndex),
                ParseIsEnabled(parameterTree, imageIndex, maskIndex),
                ParseXPosition(parameterTree, imageIndex, maskIndex),
                ParseYPosition(parameterTree, imageIndex, maskIndex),
                ParseWidth(parameterTree, imageIndex, maskIndex),
                ParseHeight(parameterTree, imageIndex, maskIndex),
                nativeResolution);
        }

        /// <summary>
        /// Tries the image-specific resolution path first, then the general one when the camera
        /// does not support the first.
        /// </summary>
        private Resolution ParseNativeResolution(ParameterTree parameterTree, ImageIndex imageIndex)
        {
            var parameter = imageSettingsParser.ParseStringImageSetting(parameterTree,
                privacyMaskParameterPaths.GetResolutionParameterPath(imageIndex));
            if (!parameter.IsSupported)
            {
                parameter = imageSettingsParser.ParseStringImageSetting(parameterTree,
                    privacyMaskParameterPaths.GetResolutionParameterPath());
            }

            var resolutionString = parameter.Value;

            // Example: 1920x1080,1280x720 yields two resolutions of 2073600 and 921600 pixels, and
            // the larger, 1920x1080, is kept. Entries that fail to parse are skipped. A null value
            // gives null, which leads to the exception below.
            var resolution = resolutionString?.Split(ResolutionSeparator).Select(ParseResolution)
                                             .Where(resolution1 => resolution1 != null)
                                             .MaxOrDefault((r1, r2) => r1.NumberOfPixels > r2.NumberOfPixels ? r1 : r2);
            if (resolution == null)
            {
                throw new ImageSettingsParseException("Could not parse native resolution");    
            }

            return resolution;
        }

        /// <summary>
        /// Maps a failed parse to null, since TryParse itself sets a 0x0 resolution on failure and
        /// the Where filter above removes only nulls.
        /// </summary>
        private static Resolution ParseResolution(string resolutionString)
        {
            if (!Resolution.TryParse(resolutionString, out var parsedResolution))
            {
                return null;
            }

            return parsedResolution;
        }

        /// <summary>
        /// Non-numeric or negative text, such as askWindows or -1, gives null, so the mask window
        /// scan can skip it.
        /// </summary>
        private static uint? TryParseUint(string integerString)
        {
            if (!uint.TryParse(integerString, out var parsedInteger))
            {
                return null;
            }

            return parsedInteger;
        }

        /// <summary>
        /// The name is read through the URL-string variant of the parser, unlike the other
        /// per-window fields.
        /// </summary>
        private SettingTypes.StringImageSetting ParseName(ParameterTree parameterTree, ImageIndex imageIndex, MaskIndex maskIndex)
        {
            return imageSettingsParser.ParseUrlStringImageSetting(parameterTree, privacyMaskParameterPaths.GetNameParameterPath(imageIndex, maskIndex));
        }

        private SettingTypes.BoolImageSetting ParseIsEnabled(ParameterTree parameterTree, ImageIndex imageIndex, MaskIndex maskIndex)
        {
            return imageSettingsParser.ParseBoolImageSetting(parameterTree, privacyMaskParameterPaths.GetIsEnabledParameterPath(imageIndex, maskIndex));
        }

        private SettingTypes.IntegerImageSetting ParseXPosition(ParameterTree parameterTree, ImageIndex imageIndex, MaskIndex maskIndex)
        {
            return imageSettingsParser.ParseIntegerImageSetting(parameterTree, privacyMaskParameterPaths.GetXPositionParameterPath(imageIndex, maskIndex));
        }

        private SettingTypes.IntegerImageSetting ParseYPosition(ParameterTree parameterTree, ImageIndex imageIndex, MaskIndex maskIndex)
        {
            return imageSettingsParser.ParseIntegerImageSetting(parameterTree, privacyMaskParameterPaths.GetYPositionParameterPath(imageIndex, maskIndex));
        }

        private SettingTypes.IntegerImageSetting ParseWidth(ParameterTree parameterTree, ImageIndex imageIndex, MaskIndex maskIndex)
        {
            return imageSettingsParser.ParseIntegerImageSetting(parameterTree, privacyMaskParameterPaths.GetWidthParameterPath(imageIndex, maskIndex));
        }

        private SettingTypes.IntegerImageSetting ParseHeight(ParameterTree parameterTree, ImageIndex imageIndex, MaskIndex maskIndex)
        {
            return imageSettingsParser.ParseIntegerImageSetting(parameterTree, privacyMaskParameterPaths.GetHeightParameterPath(imageIndex, maskIndex));
        }
        
        /// <summary>
        /// When the value is missing, logs a warning and returns the default of 3.
        /// </summary>
        private int ParseMaxNumberOfPrivacyMasks(ParameterTree parameterTree)
        {
            var imageSetting =
                imageSettingsParser.ParseIntegerImageSetting(parameterTree,
                    privacyMaskParameterPaths.GetMaxNumberOfPrivacyMasksParameterPath());
            if (imageSetting.Value == null)
            {
                Axis.Core.Logging.Log.Warn($"Could not find max number of privacy masks parameter.");
                return DefaultNumberOfMaskWindows;
            }

            return imageSetting.Value.Value;
        }
        
        /// <summary>
        /// Reports support unless the separate-CGI flag is exactly true; a false or null flag both
        /// count as supported.
        /// </summary>
        private bool ParseIsSupported(ParameterTree parameterTree)
        {
            var supportedParameterSetting = imageSettingsParser.ParseBoolImageSetting(parameterTree,
                    privacyMaskParameterPaths.GetIsPrivacyMaskSupportedThroughSeparateCgiParameterPath());
            
            return supportedParameterSetting.Value != true;
        }
    }
}
