/*
 * Switches a camera's sensor capture mode to an HDMI mode during installation, when the
 * CaptureMode feature is on and the device allows it. SetHdmiCaptureModeIfSupportedAsync reads, in
 * one request, the capture mode definitions of all image sources and the system CaptureModeSet
 * flag. It then returns quietly at the first unmet condition: the read fails, the flag is missing,
 * the flag is already true, the firmware is below 6.15, no capture mode exists for the camera's
 * video source, no HDMI option exists, or HDMI is already selected. Only when every check passes
 * does it write the new mode. It then clears the cached resolutions and removes the camera's
 * stream profiles.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix;
using Axis.Vapix.Param.ParameterDefinitions;
using Axis.Web.Firmware;
using Common.FeatureToggling;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Firmware;
using CameraCompanion.Devices.Parameters;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Media.StreamProfiles.Resolutions;
using Parameter = Axis.Vapix.Param.ParameterDefinitions.Parameter;
using Parameters = Axis.Vapix.Parameters;

namespace CameraCompanion.SetupWizard.InstallCameras.Private
{
    internal class CaptureModeInstallation : ICaptureModeInstallation
    {
        /// <summary>
        /// Matched case-insensitively as a substring of each capture mode's display text, not of
        /// its key.
        /// </summary>
        private const string HdmiIdentifier = "HDMI";

        private readonly IDeviceParamClient paramClient;
        private readonly IResolutionsService resolutionsService;
        private readonly IStreamProfileService streamProfileService;
        private readonly ICameraConverter cameraConverter;

        /// <summary>
        /// Firmware strictly below this version is rejected; a version equal to it passes.
        /// </summary>
        private static readonly FirmwareVersion HdmiFirmwareLimit
            = new FirmwareVersion("6.15");

        /// <summary>
        /// Using I_All fetches the capture mode of every image source along with CaptureModeSet, so
        /// one tree serves all later lookups.
        /// </summary>
        private static readonly string[] RequestParameters = {
            Parameters.ImageSource.I_All.Sensor.CaptureMode,
            Parameters.System.CaptureModeSet
        };

        public CaptureModeInstallation(
            IDeviceParamClient paramClient,
            IResolutionsService resolutionsService,
            IStreamProfileService streamProfileService,
            ICameraConverter cameraConverter)
        {
            this.paramClient = paramClient;
            this.resolutionsService = resolutionsService;
            this.streamProfileService = streamProfileService;
            this.cameraConverter = cameraConverter;
        }

        public async Task SetHdmiCaptureModeIfSupportedAsync(InstallCamera camera)
        {
            // The feature check runs before the null check, so with the feature off even a null
            // camera returns without error.
            if (!Features.CaptureMode)
            {
                return;
            }

            camera.RequiresNotNull(nameof(camera));

            var device = camera.ToDevice();

            ParameterTree parameterTree;
            try
            {
                // Only VapixException is caught here; any other exception propagates to the
                // caller.
                parameterTree = await paramClient.GetParameterDefinitionsAsync(device, RequestParameters);
            }
            catch (VapixException ex)
            {
                Log.Warn($"Failed to get parameters for installing capture mode on {device}, {ex}");
                return; // We can continue
            }

            if (!TryGetCaptureModeSetParameter(parameterTree, out var captureModeSet))
            {
                Log.Info($"Failed to get IsCaptureModeSet parameter. Probably not supported on {camera}.");
                return; // We can continue
            }

            // A true flag stops the install even when the mode already chosen is not HDMI.
            if (captureModeSet.Value)
            {
                Log.Info($"Capture mode is already set on {camera}. Skipping set up HDMI CaptureMode");
                return; // Somebody else or we have set the capture mode, skip.
            }

            if (!TryGetHdmiCaptureMode(parameterTree, camera, out var hdmiCaptureMode))
            {
                return; // We can continue
            }

            await SetHdmiCaptureModeAsync(device, camera.VideoSourceIndex, hdmiCaptureMode);
            // Runs even when the write failed, because SetHdmiCaptureModeAsync only logs a
            // VapixException and does not rethrow it.
            await ResetAfterChangedCaptureModeAsync(camera);
        }

        private static bool TryGetCaptureModeSetParameter(ParameterTree parameterTree, out BoolParameter captureModeSetParameter)
        {
            // The as cast turns a parameter of another type into null, so it is treated the same
            // as an absent one.
            captureModeSetParameter = parameterTree.Parameters(Parameters.System.CaptureModeSet).FirstOrDefault() as BoolParameter;
            return captureModeSetParameter != null;
        }

        private async Task ResetAfterChangedCaptureModeAsync(InstallCamera camera)
        {
            var vapixCamera = cameraConverter.ToVapixCamera(camera);

            resolutionsService.ClearCache(vapixCamera.Device); // Otherwise we will get the old resolutions.
            await streamProfileService.RemoveStreamProfilesAsync(vapixCamera);
        }

        private static bool TryGetHdmiCaptureMode(
            ParameterTree parameterTree,
            InstallCamera camera,
            out string hdmiCaptureMode)
        {
            // The out value must be set before any early return, so it starts as null.
            hdmiCaptureMode = null;
            if (IsFirmwareTooLow(parameterTree.FirmwareVersion))
            {
                Log.Debug($"The firmware of {camera} is too old for us to support HDMI");
                return false;
            }

            var captureModeParameter = GetCaptureModeParameter(parameterTree, camera.VideoSourceIndex);
            if (captureModeParameter is null)
            {
                Log.Debug($"{camera} does not support changing Capture Mode");
                return false;
            }

            hdmiCaptureMode = GetHdmiCaptureModeValue(captureModeParameter);
            if (hdmiCaptureMode is null)
            {
                Log.Debug($"{camera} does not support HDMI");
                return false;
            }

            // Compares the current value with the HDMI key, since the key is what gets written.
            if (captureModeParameter.Value == hdmiCaptureMode)
            {
                Log.Debug($"HDMI Capture Mode {hdmiCaptureMode} already set on {camera}");
                return false;
            }

            return true;
        }

        private async Task SetHdmiCaptureModeAsync(Device device, uint videoSourceIndex, string hdmiCaptureMode)
        {
            Log.Info($"Setting HDMI Capture Mode '{hdmiCaptureMode}' on {device}");
            try
            {
                await paramClient.SetParametersAsync(device, GetSetCaptureModeParameteCollection(videoSourceIndex, hdmiCaptureMode));
            }
            catch (VapixException ex)
            {
                Log.Warn($"Failed to set HDMI Capture Mode {hdmiCaptureMode} on {device}, {ex}");
            }
        }

        /// <summary>
        /// Only a result below zero counts as too low, so a version equal to HdmiFirmwareLimit
        /// passes.
        /// </summary>
        private static bool IsFirmwareTooLow(string firmwareVersion)
            => FirmwareComparer.Instance.Compare(new FirmwareVersion(firmwareVersion), HdmiFirmwareLimit) < 0;

        private static EnumParameter GetCaptureModeParameter(
            ParameterTree parameterTree,
            uint videoSourceIndex)
            => GetParameter(
                   parameterTree.Parameters(),
                   GetCaptureModeParameterName(videoSourceIndex)
               ) as EnumParameter;

        private static Parameter GetParameter(IEnumerable<Parameter> parameters, string parameterPath)
            => parameters.FirstOrDefault(parameter => parameter.FullName == parameterPath);

        /// <summary>
        /// Takes the key of the first entry whose display text contains HDMI. A null result makes
        /// TryGetHdmiCaptureMode report that HDMI is unsupported.
        /// </summary>
        private static string GetHdmiCaptureModeValue(EnumParameter captureModeParameter)
            => captureModeParameter.ValueList
               .FirstOrDefault(kvp => kvp.Value.Contains(HdmiIdentifier, StringComparison.OrdinalIgnoreCase)).Key;

        /// <summary>
        /// A single-entry collection, so only the capture mode of this one source is written.
        /// </summary>
        private static NameValueCollection GetSetCaptureModeParameteCollection(uint videoSourceIndex, string captureMode)
        {
            return new NameValueCollection
            {
                { GetCaptureModeParameterName(videoSourceIndex), captureMode }
            };
        }

        /// <summary>
        /// Both the lookup and the write use this name, so reading and setting always address the
        /// same image source.
        /// </summary>
        private static string GetCaptureModeParameterName(uint videoSourceIndex) => Parameters.ImageSource.I((int)videoSourceIndex).Sensor.CaptureMode;
    }
}
