/*
 * Builds OverlaySettings by resolving each overlay parameter path for the given image and handing
 * the read to IImageSettingsParser, one call per setting. The overlay text and date format reads
 * also receive a test and a fallback value: the selected camera's name for the text, and the first
 * predefined date format for the date. The image source index and the group info cache are not
 * used here.
 */
using System;
using System.Linq;
using Axis.Core.Contracts;
using Axis.Vapix.Param.ParameterDefinitions;
using CameraCompanion.Cameras.ImageSettings.Private.GroupInfo;
using CameraCompanion.Configuration;

namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.Overlay
{
    internal class OverlaySettingsParser : IImageSettingsGroupParser<OverlaySettings>
    {
        private readonly IImageSettingsParser imageSettingsParser;
        private readonly IOverlayParameterPaths parameterPaths;
        private readonly ICameraService cameraService;
        private readonly ICameraSelectionService cameraSelectionService;

        public OverlaySettingsParser(IImageSettingsParser imageSettingsParser, IOverlayParameterPaths parameterPaths,
            ICameraService cameraService, ICameraSelectionService cameraSelectionService)
        {
            this.imageSettingsParser = imageSettingsParser;
            this.parameterPaths = parameterPaths;
            this.cameraService = cameraService;
            this.cameraSelectionService = cameraSelectionService;
        }

        public OverlaySettings Parse(ParameterTree parameterTree, ImageIndex imageIndex, ImageSourceIndex imageSourceIndex, IGroupInfoCache groupInfoCache)
        {
            // Fails fast on a null tree, before any of the eight reads.
            parameterTree.RequiresNotNull(nameof(parameterTree));

            return new OverlaySettings(
                ParseShowText(parameterTree, imageIndex),
                ParseOverlayText(parameterTree, imageIndex),
                ParseShowDate(parameterTree, imageIndex),
                ParseCustomDateFormatEnabled(parameterTree),
                ParseDateFormat(parameterTree),
                ParseShowTime(parameterTree, imageIndex),
                ParseTimeFormat(parameterTree),
                ParseBackgroundColor(parameterTree, imageIndex)
            );
        }

        private SettingTypes.BoolImageSetting ParseShowText(ParameterTree parameterTree, ImageIndex imageIndex)
        {
            var parameterPath = parameterPaths.GetShowTextParameterPath(imageIndex);
            return imageSettingsParser.ParseBoolImageSetting(parameterTree, parameterPath);
        }

        private SettingTypes.StringImageSetting ParseOverlayText(ParameterTree parameterTree, ImageIndex imageIndex)
        {
            var parameterPath = parameterPaths.GetOverlayTextParameterPath(imageIndex);
            // string.IsNullOrEmpty and the camera-name default are handed to
            // ParseStringImageSetting, which decides how they apply. The default is computed on
            // every parse, even when the stored text is set.
            return imageSettingsParser.ParseStringImageSetting(parameterTree, parameterPath, 
                string.IsNullOrEmpty, GetDefaultOverlayText());
        }

        private SettingTypes.BoolImageSetting ParseShowDate(ParameterTree parameterTree, ImageIndex imageIndex)
        {
            var parameterPath = parameterPaths.GetShowDateParameterPath(imageIndex);
            return imageSettingsParser.ParseBoolImageSetting(parameterTree, parameterPath);
        }

        private SettingTypes.BoolImageSetting ParseCustomDateFormatEnabled(ParameterTree parameterTree)
        {
            var parameterPath = parameterPaths.GetCustomDateFormatEnabledParameterPath();
            return imageSettingsParser.ParseBoolImageSetting(parameterTree, parameterPath);
        }
        
        private SettingTypes.StringImageSetting ParseDateFormat(ParameterTree parameterTree)
        {
            var parameterPath = parameterPaths.GetDateFormatParameterPath();
            // The test is true for any value outside PredefinedDateFormats; Contains uses exact,
            // case-sensitive string equality. For example "%Y/%m/%d" is outside the list, while
            // "%Y-%m-%d" is inside. The list is shared with the view model provider, so both sides
            // agree on what counts as predefined.
            return imageSettingsParser.ParseStringImageSetting(parameterTree, parameterPath,
                value => !OverlaySettingsViewModelsProvider.PredefinedDateFormats.Contains(value), GetDefaultDateTimeText());
        }

        private SettingTypes.BoolImageSetting ParseShowTime(ParameterTree parameterTree, ImageIndex imageIndex)
        {
            var parameterPath = parameterPaths.GetShowTimeParameterPath(imageIndex);
            return imageSettingsParser.ParseBoolImageSetting(parameterTree, parameterPath);
        }

        private SettingTypes.EnumImageSetting ParseTimeFormat(ParameterTree parameterTree)
        {
            var parameterPath = parameterPaths.GetTimeFormatParameterPath();
            return imageSettingsParser.ParseEnumImageSetting(parameterTree, parameterPath);
        }

        private SettingTypes.EnumImageSetting ParseBackgroundColor(ParameterTree parameterTree, ImageIndex imageIndex)
        {
            var parameterPath = parameterPaths.GetBackgroundColorParameterPath(imageIndex);
            return imageSettingsParser.ParseEnumImageSetting(parameterTree, parameterPath);
        }

        private string GetDefaultOverlayText()
        {
            // Falls back to an empty string when no camera is selected, when the lookup fails, or
            // when the name is not Latin-1 compatible. The Latin-1 test is the same final check
            // OverlayValidationRule applies, so a name that check would reject is not offered as
            // the default.
            var cameraId = cameraSelectionService.SelectedCamera;
            if (cameraId != CameraId.None && cameraService.TryGetCamera(cameraId, out var camera))
            {
                var result = camera.Name;
                return !Latin1Verifier.IsLatin1Compatible(result) ? string.Empty : result;
            }
            return string.Empty;
        }

        private static string GetDefaultDateTimeText()
        {
            // First() requires PredefinedDateFormats to be non-empty; with the current list it
            // returns "%Y-%m-%d".
            return OverlaySettingsViewModelsProvider.PredefinedDateFormats.First();
        }
    }
}
