/*
 * Switches a camera's sensor capture mode to its HDMI mode during installation when the device
 * supports it. It then points the HDMI output at a panorama or quad view and discards the device's
 * stream profiles and cached resolutions. SetHdmiCaptureModeIfSupportedAsync drives the flow: it
 * checks an application setting and the firmware version, then reads three values in one parameter
 * request (capture mode, the capture-mode-set flag and the video output type) and condenses them
 * into an HdmiCaptureModeInfo. When HDMI is not yet selected, it writes the mode, waits and
 * restarts the device before touching the image channel and video source. Failures to read device
 * state surface as CameraInstallException with CaptureModeInstallationError.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Common.Delay;
using CameraCompanion.Devices;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Devices.Restart;
using CameraCompanion.Devices.TiltOrientations;
using CameraCompanion.Devices.VideoOutput;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Media.StreamProfiles.Resolutions;
using CameraCompanion.Settings;
using CameraCompanion.Wrappers.Vapix.Param;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix;
using Axis.Vapix.Param.ParameterDefinitions;
using Axis.Vapix.Parameters;
using Axis.Vapix.Parameters.Properties;
using Axis.Vapix.VideoOutput;
using Axis.Web.FirmwareLegacy;
using Common.Settings;
using Parameter = Axis.Vapix.Param.ParameterDefinitions.Parameter;

namespace CameraCompanion.SetupWizard.InstallCameras.Private.HdmiCaptureMode
{
    internal class HdmiCaptureModeInstallation : IHdmiCaptureModeInstallation
    {
        private readonly IParamClientWrapper paramClientWrapper;
        private readonly IResolutionsService resolutionsService;
        private readonly IStreamProfileService streamProfileService;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;
        private readonly IVideoOutputService videoOutputService;
        private readonly IDelayService delayService;
        private readonly IDeviceRestarter deviceRestarter;
        private readonly IConfigureHdmiSetting configureHdmiSetting;

        /// <summary>
        /// Fixed pause after writing the capture mode, taken before the device restart.
        /// </summary>
        private static readonly TimeSpan TimeForCaptureModeChangesToBeApplied =
            TimeSpan.FromSeconds(20);

        /// <summary>
        /// Pause between writing the image channel and choosing the video output source.
        /// </summary>
        private static readonly TimeSpan TimeForImageSettingChangesToBeApplied =
            TimeSpan.FromSeconds(10);

        /// <summary>
        /// Matched exactly against the video output type, but as a case-insensitive substring of
        /// each capture mode label.
        /// </summary>
        private const string HdmiIdentifier = "HDMI";
        /// <summary>
        /// Video source names and image channel labels are compared with exact, case-sensitive
        /// equality. Wall mounts get the panorama pair, and every other non-desk orientation gets
        /// the quad pair.
        /// </summary>
        private const string VideoSourcePanorama = "Panorama";
        private const string VideoSourceQuadView = "Quad View";
        private const string ImageChannelQuadViewIdentifier = "Quad";
        private const string ImageChannelPanoramaIdentifier = "Panorama";

        /// <summary>
        /// The parameter is read for its list of allowed channels and written with the key of the
        /// chosen one.
        /// </summary>
        private const string ImageChannelSetSelectedParameter = "ImageChannelSet.Selected";

        public HdmiCaptureModeInstallation(IParamClientWrapper paramClientWrapper,
            IResolutionsService resolutionsService,
            IStreamProfileService streamProfileService,
            IToVapixDeviceConverter toVapixDeviceConverter,
            IVideoOutputService videoOutputService,
            IDelayService delayService,
            IDeviceRestarter deviceRestarter,
            IConfigureHdmiSetting configureHdmiSetting)
        {
            this.paramClientWrapper = paramClientWrapper;
            this.resolutionsService = resolutionsService;
            this.streamProfileService = streamProfileService;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
            this.videoOutputService = videoOutputService;
            this.delayService = delayService;
            this.deviceRestarter = deviceRestarter;
            this.configureHdmiSetting = configureHdmiSetting;
        }

        /// <summary>
        /// Returns without changes when the setting is off, the firmware is too old, HDMI capture
        /// is unsupported, or the device reports its capture mode as already set. Otherwise the
        /// image channel and video source are configured, and stream profiles are reset at the end.
        /// </summary>
        public Task SetHdmiCaptureModeIfSupportedAsync(InstallCamera camera)
        {
            Axis.Core.Contracts.Parameter.RequiresNotNull(camera);

            return Log.Context(async () =>
            {
                if (!configureHdmiSetting.Value)
                {
                    Log.Info($"Skipping HDMI configuration for {camera} due to application setting.");
                    return;
                }

                // An unparseable firmware string does not count as too low, so such cameras go on
                // to the parameter checks.
                if (IsFirmwareTooLowForHdmi(camera.FirmwareVersion))
                {
                    Log.Info($"The firmware is too old to support HDMI. Device: {camera}");
                    return;
                }

                // Multiple-view devices always read and write image source 0. A single-view camera
                // with VideoSourceIndex 2 uses image source 2 instead.
                int videoSourceIndex = (int) (camera.IsMultipleViewDevice
                    ? 0
                    : camera.VideoSourceIndex);
                HdmiCaptureModeInfo hdmiCaptureModeInfo =
                    await RetrieveHdmiCaptureModeInfoAsync(camera, videoSourceIndex);

                // This returns for NotSupported and AlreadySet. HdmiPreselected gets past it and
                // still gets the video source setup and reset.
                if (!hdmiCaptureModeInfo.IsCaptureModeSupported ||
                    hdmiCaptureModeInfo.IsCaptureModeSet)
                {
                    return;
                }

                var device = camera.ToDevice();

                // The write, wait and restart happen only when the current capture mode is not
                // already the HDMI one.
                if (!hdmiCaptureModeInfo.IsHdmiCaptureModeAlreadySelected)
                {
                    Log.Info($"Setting HDMI Capture mode on device {device}.");
                    await SetHdmiCaptureModeAsync(device, videoSourceIndex,
                        hdmiCaptureModeInfo.HdmiCaptureModeValue);

                    await delayService.WaitAsync(TimeForCaptureModeChangesToBeApplied);

                    await deviceRestarter.RestartAsync(ProductType.Camera, device, default);
                }

                // This runs after the restart, so image channel and video source are written to
                // the device in its new capture mode.
                await ConfigureHdmiVideoSourceAsync(device, camera.TiltOrientation);

                // This runs last, after the capture mode and video source are in place.
                await ResetAfterChangedCaptureModeAsync(camera);
            });
        }

        private async Task ConfigureHdmiVideoSourceAsync(Device device, TiltOrientation tiltOrientation)
        {
            // Table-top (desk) mounts keep the default image channel and video source.
            if (tiltOrientation == TiltOrientation.Desk)
            {
                return;
            }

            await UpdateImageChannelAsync(device, tiltOrientation);
            await delayService.WaitAsync(TimeForImageSettingChangesToBeApplied);
            await SetVideoSourceAsync(device, tiltOrientation);
        }

        /// <summary>
        /// The checks run in a fixed order, and the first one that fails decides the result. A
        /// missing capture-mode-set flag gives NotSupported, a true flag gives AlreadySet, and a
        /// non-HDMI output gives NotSupported. No HDMI entry among the capture modes gives
        /// NotSupported, and a current mode that is already HDMI gives HdmiPreselected.
        /// </summary>
        private async Task<HdmiCaptureModeInfo> RetrieveHdmiCaptureModeInfoAsync(
            InstallCamera camera, int videoSourceIndex)
        {
            ParameterTree parameterTree;
            try
            {
                var requestParameters = GetRequestParameters(videoSourceIndex);
                parameterTree = await paramClientWrapper.GetParameterDefinitionsAsync(
                    camera.ToDevice(), requestParameters, default);
            }
            catch (VapixException e)
            {
                // Only VapixException is translated. The original exception text is folded into
                // the message, because no inner exception is passed.
                throw new CameraInstallException(
                    string.Format(CultureInfo.InvariantCulture,
                        "Failed to get parameters for installing capture mode on {0}, {1}",
                        camera, e), CameraInstallStatus.CaptureModeInstallationError, null);
            }

            if (!TryGetCaptureModeSetParameter(parameterTree, out BoolParameter captureModeSetParameter))
            {
                Log.Info($"Failed to get IsCaptureModeSet parameter. Probably not supported on {camera}.");
                return HdmiCaptureModeInfo.NotSupported;
            }

            if (captureModeSetParameter.Value)
            {
                Log.Info($"Skipping set of HDMI CaptureMode. Capture mode already set on {camera}. ");
                return HdmiCaptureModeInfo.AlreadySet;
            }

            // A missing output type and any value other than exactly "HDMI" both count as
            // unsupported.
            if (!TryGetVideoOutputTypeParameter(parameterTree,
                out StringParameter videoOutputTypeParameter) ||
                videoOutputTypeParameter.Value != HdmiIdentifier)
            {
                Log.Info($"Video output not supported on {camera}.");
                return HdmiCaptureModeInfo.NotSupported;
            }

            EnumParameter captureModeParameter = GetSupportedCaptureModes(camera, videoSourceIndex,
                parameterTree);

            if (!TryGetHdmiCaptureModeValue(captureModeParameter, out string captureModeHdmiValue))
            {
                Log.Info($"HDMI CaptureMode not supported on device: {camera}");
                return HdmiCaptureModeInfo.NotSupported;
            }

            // This result skips the write and restart, but the caller still configures the video
            // source and resets the profiles.
            if (captureModeParameter.Value == captureModeHdmiValue)
            {
                return HdmiCaptureModeInfo.HdmiPreselected;
            }

            // The flag's value is always false here, because a true value returned AlreadySet
            // above.
            return new HdmiCaptureModeInfo(
                isCaptureModeSupported: true,
                isCaptureModeSet: captureModeSetParameter.Value,
                isHdmiCaptureModeAlreadySelected: false,
                hdmiCaptureModeValue: captureModeHdmiValue);
        }

        /// <summary>
        /// If the capture mode parameter is absent or not an enum, this logs a warning and hands
        /// back a freshly constructed EnumParameter instead of null. The camera is used only in
        /// that log message.
        /// </summary>
        [SuppressMessage("ReSharper", "ParameterOnlyUsedForPreconditionCheck.Local")]
        private static EnumParameter GetSupportedCaptureModes(InstallCamera camera,
            int videoSourceIndex,
            ParameterTree parameterTree)
        {
            EnumParameter captureModes = ParseSupportedCaptureModes(parameterTree,
                videoSourceIndex);
            if (captureModes == null)
            {
                Log.Warn(string.Format(CultureInfo.InvariantCulture,
                    "Failed to retrieve supported capture modes on camera: {0}", camera));
                return new EnumParameter();
            }
            return captureModes;
        }

        /// <summary>
        /// Requests all three values in one call: the capture mode of the chosen image source, the
        /// capture-mode-set flag and the output type.
        /// </summary>
        private static string[] GetRequestParameters(int videoIndex)
        {
            return new[]
            {
                ImageSource.I(videoIndex).Sensor.CaptureMode,
                Axis.Vapix.Parameters.System.CaptureModeSet,
                VideoOutputControl.OutputType
            };
        }

        /// <summary>
        /// Builds a single-entry collection that maps the capture mode parameter of the chosen
        /// image source to the new value.
        /// </summary>
        private static NameValueCollection GetSetCaptureModeParameteCollection(int videoSourceIndex,
            string captureMode)
        {
            return new NameValueCollection
            {
                { GetCaptureModeParameterName(videoSourceIndex), captureMode },
            };
        }

        /// <summary>
        /// Returns true only for a valid version below the HDMI minimum.
        /// </summary>
        private static bool IsFirmwareTooLowForHdmi(string version)
        {
            var firmwareVersion = new FirmwareVersion(version);
            return firmwareVersion.IsValidVersion &&
                firmwareVersion < FirmwareVersionSupport.MinimumVersionForHdmiCaptureMode;
        }

        /// <summary>
        /// If the parameter is absent, or is not a BoolParameter, the out value is null and the
        /// method returns false.
        /// </summary>
        private static bool TryGetCaptureModeSetParameter(ParameterTree parameterTree,
            out BoolParameter captureModeSetParameter)
        {
            captureModeSetParameter = parameterTree.Parameters(Axis.Vapix.Parameters.System.CaptureModeSet).FirstOrDefault()
                as BoolParameter;
            return captureModeSetParameter != null;
        }

        private static bool TryGetVideoOutputTypeParameter(ParameterTree parameterTree,
            out StringParameter videoOutputType)
        {
            videoOutputType = parameterTree.Parameters(VideoOutputControl.OutputType)
                .FirstOrDefault() as StringParameter;
            return videoOutputType != null;
        }

        /// <summary>
        /// Searches every parameter the tree yields for a null filter by full name. A match of
        /// another parameter type yields null.
        /// </summary>
        private static EnumParameter ParseSupportedCaptureModes(ParameterTree parameterTree,
            int videoSourceIndex)
        {
            return GetParameter(parameterTree.Parameters(null),
                    GetCaptureModeParameterName(videoSourceIndex))
                as EnumParameter;
        }

        private static Parameter GetParameter(IEnumerable<Parameter> parameters, string parameterPath)
        {
            return parameters.FirstOrDefault(parameter => parameter.FullName == parameterPath);
        }

        /// <summary>
        /// Picks the first enum entry whose label contains "HDMI" in any case, and returns its key.
        /// For example, in {"0": "1080p", "1": "1080p hdmi"} it returns "1". With no match, the
        /// default pair has a null Key and the method returns false.
        /// </summary>
        private static bool TryGetHdmiCaptureModeValue(EnumParameter captureModeParameter,
            out string hdmiCaptureMode)
        {
            hdmiCaptureMode = captureModeParameter.ValueList
                .FirstOrDefault(kvp => kvp.Value.Contains(HdmiIdentifier, StringComparison.OrdinalIgnoreCase))
                .Key;

            return hdmiCaptureMode != null;
        }

        /// <summary>
        /// Only the capture mode parameter is written. The caller does the waiting and restarting.
        /// </summary>
        private Task SetHdmiCaptureModeAsync(Device device, int videoSourceIndex,
            string hdmiCaptureMode)
        {
            Log.Info($"Setting HDMI Capture Mode '{hdmiCaptureMode}' on {device}");

            return paramClientWrapper.SetParametersAsync(device,
                GetSetCaptureModeParameteCollection(videoSourceIndex, hdmiCaptureMode), default);
        }

        /// <summary>
        /// Reads the allowed channels, picks one by orientation and writes its key to
        /// ImageChannelSet.Selected. It throws when the channel list cannot be read.
        /// </summary>
        private async Task UpdateImageChannelAsync(Device device, TiltOrientation tiltOrientation)
        {
            Log.Info($"Retrieving image channels from device {device}.");
            EnumParameter imageChannels = await GetImageChannelsAsync(device);

            if (imageChannels == null)
            {
                throw new CameraInstallException(
                    $"Failed to retrieve image channels for {device}.",
                    CameraInstallStatus.CaptureModeInstallationError, null);
            }

            string imageChannel = SelectImageChannel(imageChannels, tiltOrientation);
            var imageChannelParameters = new NameValueCollection
            {
                {ImageChannelSetSelectedParameter, imageChannel}
            };
            await paramClientWrapper.SetParametersAsync(device, imageChannelParameters, default);
        }

        private static string SelectImageChannel(EnumParameter imageChannels,
            TiltOrientation tiltOrientation)
        {
            return GetImageChannelValue(imageChannels,
                tiltOrientation == TiltOrientation.Wall
                    ? ImageChannelPanoramaIdentifier
                    : ImageChannelQuadViewIdentifier);
        }

        /// <summary>
        /// Labels are matched exactly. No match throws CameraInstallException, and more than one
        /// match makes SingleOrDefault throw InvalidOperationException.
        /// </summary>
        private static string GetImageChannelValue(EnumParameter imageChannels,
            string wantedImageChannel)
        {
            string imageChannelKey = imageChannels.ValueList
                .SingleOrDefault(kvp => kvp.Value.Equals(wantedImageChannel)).Key;

            if (imageChannelKey == null)
            {
                throw new CameraInstallException(
                    string.Format(CultureInfo.InvariantCulture,
                        "Failed to find image channel {0}.", wantedImageChannel),
                    CameraInstallStatus.CaptureModeInstallationError, null);
            }

            return imageChannelKey;
        }

        /// <summary>
        /// Picks the Panorama source for Wall and Quad View for any other orientation. If the name
        /// is absent, it logs the names the device offers and then throws.
        /// </summary>
        private async Task SetVideoSourceAsync(Device device, TiltOrientation tiltOrientation)
        {
            var videoSources = await videoOutputService.GetVideoSourcesAsync(device, default);

            string videoSourceName = tiltOrientation == TiltOrientation.Wall
                ? VideoSourcePanorama
                : VideoSourceQuadView;

            // Duplicate names make SingleOrDefault throw.
            var videoSource = videoSources.SingleOrDefault(vs => vs.Name.Equals(videoSourceName));

            if (videoSource == null)
            {
                Log.Warn($"Could not find video source {videoSourceName} on device {device}." +
                    "Existing video sources: " +
                    string.Join(",",
                        videoSources.Select(vs => vs.Name)));
                throw new CameraInstallException(
                    $"Failed to find video source {videoSourceName} on device {device}.",
                    CameraInstallStatus.CaptureModeInstallationError, null);
            }

            await videoOutputService.SetVideoSourceAsync(device, videoSource, default);
        }

        /// <summary>
        /// Returns null when the device reports no such parameter or it is not an enum, which
        /// UpdateImageChannelAsync turns into an exception.
        /// </summary>
        private async Task<EnumParameter> GetImageChannelsAsync(Device device)
        {
            List<string> requestParameters = new List<string>
            {
                ImageChannelSetSelectedParameter
            };
            ParameterTree parameterTree = await paramClientWrapper.GetParameterDefinitionsAsync(device,
                requestParameters, default);

            return parameterTree.Parameters(ImageChannelSetSelectedParameter)
                .FirstOrDefault() as EnumParameter;
        }

        /// <summary>
        /// Clears the resolutions cache for the device, so later lookups do not use values cached
        /// before the capture mode change. It then removes both the new and the old stream profiles
        /// that the service returns for the camera.
        /// </summary>
        private async Task ResetAfterChangedCaptureModeAsync(InstallCamera camera)
        {
            VapixCamera vapixCamera = await toVapixDeviceConverter.ToVapixCameraAsync(camera);
            await resolutionsService.ClearCacheAsync(vapixCamera.Device);

            var streamProfiles =
                await streamProfileService.GetNewAndOldStreamProfilesAsync(vapixCamera, default);
            await streamProfileService.RemoveStreamProfilesAsync(vapixCamera.Device, streamProfiles,
                default);
        }

        private static string GetCaptureModeParameterName(int videoSourceIndex) =>
            ImageSource.I(videoSourceIndex).Sensor.CaptureMode;

        /// <summary>
        /// Holds the outcome of RetrieveHdmiCaptureModeInfoAsync. HdmiCaptureModeValue is non-null
        /// only when a capture mode write is still needed.
        /// </summary>
        private class HdmiCaptureModeInfo
        {
            /// <summary>
            /// Each of these presets builds a new instance on every access. The constructor
            /// arguments are supported, set, already selected and value, in that order.
            /// </summary>
            public static HdmiCaptureModeInfo NotSupported => new HdmiCaptureModeInfo(false, false, false, null);
            public static HdmiCaptureModeInfo AlreadySet => new HdmiCaptureModeInfo(true, true, true, null);
            public static HdmiCaptureModeInfo HdmiPreselected => new HdmiCaptureModeInfo(true, false, true, null);

            public HdmiCaptureModeInfo(bool isCaptureModeSupported, bool isCaptureModeSet, bool isHdmiCaptureModeAlreadySelected, string hdmiCaptureModeValue)
            {
                IsCaptureModeSupported = isCaptureModeSupported;
                IsCaptureModeSet = isCaptureModeSet;
                IsHdmiCaptureModeAlreadySelected = isHdmiCaptureModeAlreadySelected;
                HdmiCaptureModeValue = hdmiCaptureModeValue;
            }

            public bool IsCaptureModeSupported { get; }
            public bool IsCaptureModeSet { get; }
            public bool IsHdmiCaptureModeAlreadySelected { get; }
            public string HdmiCaptureModeValue { get; }
        }
    }
}
