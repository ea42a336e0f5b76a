/*
 * Builds FocusAndZoomSettings from two sources: the current PTZ position stored in the group info
 * cache, and the zoom and focus limits read from the parameter tree at the paths given by
 * IFocusAndZoomParameterPaths. Zoom and focus each combine a current value from the position with
 * a min and a max from the tree. Autofocus comes from the position alone. A null position or a
 * missing limit produces a setting marked unsupported.
 */
using System.Linq;
using Axis.Vapix.Param.ParameterDefinitions;
using CameraCompanion.Cameras.ImageSettings.Private.GroupInfo;
using CameraCompanion.Cameras.ImageSettings.Private.Groups.FocusAndZoom.GroupInfo;

namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.FocusAndZoom
{
    internal class FocusAndZoomSettingsParser : IImageSettingsGroupParser<FocusAndZoomSettings>
    {
        private readonly IFocusAndZoomParameterPaths parameterPaths;

        public FocusAndZoomSettingsParser(IFocusAndZoomParameterPaths parameterPaths)
        {
            this.parameterPaths = parameterPaths;
        }

        public FocusAndZoomSettings Parse(ParameterTree parameterTree, ImageIndex imageIndex, ImageSourceIndex imageSourceIndex, IGroupInfoCache groupInfoCache)
        {
            // Position may be null; each of the three getters below checks for that.
            var position = groupInfoCache.GetInfo<FocusAndZoomGroupInfo>().Position;
           
            return new FocusAndZoomSettings(
                GetZoomSetting(parameterTree, position, imageSourceIndex),
                GetFocusSetting(parameterTree, position, imageSourceIndex), 
                GetAutofocusSetting(position));
        }

        private SettingTypes.IntegerImageSetting GetZoomSetting(ParameterTree parameterTree, Axis.Vapix.Ptz.PtzPosition ptzPosition, ImageSourceIndex imageSourceIndex)
        {
            var minZoom = ParseMinZoomValue(parameterTree, imageSourceIndex);
            var maxZoom = ParseMaxZoomValue(parameterTree, imageSourceIndex);

            // The setting is supported only when the position and both limits are present. For
            // example, a position with zoom 500 and a tree that lacks the MaxZoom entry yields an
            // unsupported setting whose current value is still 500 and whose max is null.
            return new SettingTypes.IntegerImageSetting(
                ptzPosition != null && minZoom.HasValue && maxZoom.HasValue,
                "zoom", ptzPosition?.Zoom, minZoom, maxZoom);
        }

        private SettingTypes.IntegerImageSetting GetFocusSetting(ParameterTree parameterTree, Axis.Vapix.Ptz.PtzPosition ptzPosition, ImageSourceIndex imageSourceIndex)
        {
            var minFocus = ParseMinFocusValue(parameterTree, imageSourceIndex);
            var maxFocus = ParseMaxFocusValue(parameterTree, imageSourceIndex);

            return new SettingTypes.IntegerImageSetting(
                ptzPosition != null && minFocus.HasValue && maxFocus.HasValue,
                "focus", ptzPosition?.Focus, minFocus, maxFocus);
        }

        private static SettingTypes.BoolImageSetting GetAutofocusSetting(Axis.Vapix.Ptz.PtzPosition ptzPosition)
        {
            // Autofocus needs no limits, so it is supported whenever a position exists. The
            // strings "on" and "off" are passed to the setting along with the current value.
            return new SettingTypes.BoolImageSetting(ptzPosition != null,
                "autofocus", ptzPosition?.Autofocus, "on", "off");
        }

        /// <summary>
        /// Returns null when the limit is absent from the tree or is not an integer parameter.
        /// GetZoomSetting then marks the zoom setting unsupported; the other three limit readers
        /// work the same way.
        /// </summary>
        private int? ParseMaxZoomValue(ParameterTree parameterTree, ImageSourceIndex imageSourceIndex)
        {
            var maxZoomParameterPath = parameterPaths.GetMaxZoomParameterPath(imageSourceIndex);
            var maxZoomParameter = GetParameter(parameterTree, maxZoomParameterPath);
            return maxZoomParameter?.Value;
        }

        private int? ParseMinZoomValue(ParameterTree parameterTree, ImageSourceIndex imageSourceIndex)
        {
            var minZoomParameterPath = parameterPaths.GetMinZoomParameterPath(imageSourceIndex);
            var minZoomParameter = GetParameter(parameterTree, minZoomParameterPath);
            return minZoomParameter?.Value;
        }

        private int? ParseMaxFocusValue(ParameterTree parameterTree, ImageSourceIndex imageSourceIndex)
        {
            var maxFocusParameterPath = parameterPaths.GetMaxFocusParameterPath(imageSourceIndex);
            var maxFocusParameter = GetParameter(parameterTree, maxFocusParameterPath);
            return maxFocusParameter?.Value;
        }

        private int? ParseMinFocusValue(ParameterTree parameterTree, ImageSourceIndex imageSourceIndex)
        {
            var minFocusParameterPath = parameterPaths.GetMinFocusParameterPath(imageSourceIndex);
            var minFocusParameter = GetParameter(parameterTree, minFocusParameterPath);
            return minFocusParameter?.Value;
        }

        /// <summary>
        /// The FullName match keeps only the entry whose full name equals the requested path. The
        /// as cast yields null for a non-integer parameter instead of throwing.
        /// </summary>
        private static IntegerParameter GetParameter(ParameterTree parameterTree, string parameterPath)
        {
            return parameterTree.Parameters(parameterPath)
                .FirstOrDefault(param => param.FullName == parameterPath) as IntegerParameter;
        }
    }
}
