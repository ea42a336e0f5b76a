/*
 * Writes overlay defaults to the selected camera: the custom date format is switched on and the
 * background color is set to semitransparent. GetDefaultOverlaySettings compares each current
 * setting with its default and collects, keyed by parameter path, only the ones that differ.
 * ApplyDefaultOverlaySettingsAsync sends that collection in one SetParametersAsync call. It sends
 * nothing when the collection is empty, no camera is selected, or the selected camera cannot be
 * looked up. A VapixException from the write is logged as a warning and not rethrown, so the
 * returned task still completes normally.
 */
using System;
using System.Collections.Specialized;
using System.Threading.Tasks;
using Axis.Core.Logging;
using Axis.Vapix;
using CameraCompanion.Cameras.ImageSettings.Private.SettingTypes;
using CameraCompanion.Wrappers.Vapix.Param;
using Common.Extensions;
using static System.FormattableString;

namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.Overlay
{
    internal class DefaultOverlaySettingsApplier : IDefaultOverlaySettingsApplier
    {
        /// <summary>
        /// Value written for the background color; the current value is matched against it ignoring
        /// case.
        /// </summary>
        private const string DefaultBackgroundColor = "semitransparent";

        private readonly ICameraService cameraService;
        private readonly Configuration.ICameraSelectionService cameraSelectionService;
        private readonly IParamClientWrapper paramClientWrapper;

        public DefaultOverlaySettingsApplier(ICameraService cameraService,
            Configuration.ICameraSelectionService cameraSelectionService, IParamClientWrapper paramClientWrapper)
        {
            this.cameraService = cameraService;
            this.cameraSelectionService = cameraSelectionService;
            this.paramClientWrapper = paramClientWrapper;
        }

        public async Task ApplyDefaultOverlaySettingsAsync(BoolImageSetting customDateFormatEnabled,
            EnumImageSetting backgroundColor)
        {
            var parameters = GetDefaultOverlaySettings(customDateFormatEnabled, backgroundColor);
            // An empty collection means both settings already hold their defaults, so no request
            // is made.
            if (parameters.Count > 0)
            {
                var cameraId = cameraSelectionService.SelectedCamera;
                // A missing selection and a failed lookup both end the method silently, with no
                // log entry.
                if (cameraId != CameraId.None && cameraService.TryGetCamera(cameraId, out var camera))
                {
                    try
                    {
                        await paramClientWrapper.SetParametersAsync(camera.Device, parameters);
                    }
                    catch (VapixException e)
                    {
                        Log.Warn($"Failed to set default overlay settings, {e}");
                    }
                }
            }
        }

        private static NameValueCollection GetDefaultOverlaySettings(
            BoolImageSetting customDateFormatEnabled,
            EnumImageSetting backgroundColor)
        {
            var parameters = new NameValueCollection();
            // The value is compared with true rather than negated, so a null value counts as not
            // enabled and the setting's TrueValue is written.
            if (customDateFormatEnabled.Value != true)
            {
                parameters.Add(customDateFormatEnabled.ParameterPath, customDateFormatEnabled.TrueValue);
            }

            // Added when the camera has the setting and its value differs, ignoring case, and is
            // written in the lower-case form.
            if (backgroundColor.IsSupported && !backgroundColor.Value.EqualsIgnoreCase(DefaultBackgroundColor))
            {
                parameters.Add(backgroundColor.ParameterPath, DefaultBackgroundColor);
            }

            return parameters;
        }
    }
}
