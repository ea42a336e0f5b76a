using Axis.Core.Contracts;
using Axis.Core.Logging;
using Telvonex.Firmware.FirmwareInfo;
using Axis.Vapix;
using Axis.Vapix.Parameters;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Media.StreamProfiles.Resolutions;
using CameraCompanion.Wrappers.Vapix.Param;
using Common.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Media.StreamProfiles.Private
{
    using Properties = Axis.Vapix.Parameters.Properties;

    internal class StreamProfileBuilderService : IStreamProfileBuilderService
    {
        private const string H264Encoding = "h264";
        private const string H265Encoding = "h265";

        private readonly IStreamProfileRequestBuilder              streamProfileRequestBuilder;
        private readonly IParamClientWrapper                       paramClientWrapper;
        private readonly IDefaultStreamProfileService              defaultStreamProfileService;
        private readonly IDesiredResolutionService desiredResolutionService;
        private readonly IResolutionsService                       resolutionsService;
        private readonly IStreamProfileService                     streamProfileService;
        private readonly IToVapixDeviceConverter                   toVapixDeviceConverter;

        public StreamProfileBuilderService(IStreamProfileRequestBuilder streamProfileRequestBuilder,
                                           IParamClientWrapper paramClientWrapper,
                                           IDefaultStreamProfileService defaultStreamProfileService,
                                           IDesiredResolutionService desiredResolutionService,
                                           IResolutionsService resolutionsService,
                                           IStreamProfileService streamProfileService,
                                           IToVapixDeviceConverter toVapixDeviceConverter)
        {
            this.streamProfileRequestBuilder = streamProfileRequestBuilder;
            this.paramClientWrapper = paramClientWrapper;
            this.defaultStreamProfileService = defaultStreamProfileService;
            this.desiredResolutionService = desiredResolutionService;
            this.resolutionsService = resolutionsService;
            this.streamProfileService = streamProfileService;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
        }

        /// <summary>
        /// Each camera with the same serial is queried on its own, and results are concatenated in
        /// input order. The first failing camera aborts the whole call, and no partial list is
        /// returned.
        /// </summary>
        public async Task<IReadOnlyList<StreamProfile>>
            BuildMissingDefaultNonStreamStorageStreamProfilesAsync(IEnumerable<VapixCamera> camerasSameSerial,
                                                                   CancellationToken ct)
        {
            camerasSameSerial.RequiresNotNull();
            // An empty sequence is rejected here, so callers always get at least one camera's
            // worth of checks.
            Parameter.Requires(camerasSameSerial.Any());

            var allStreamProfiles = new List<StreamProfile>();

            foreach (var camera in camerasSameSerial)
            {
                var streamProfiles = await GetMissingStreamProfilesForNonTunnelDeviceAsync(camera, ct);
                allStreamProfiles.AddRange(streamProfiles);
            }

            return allStreamProfiles;
        }

        /// <summary>
        /// Checks generic stream profiles. Gets devices high/low stream profile names. If there are missing profiles on device these profiles are
        /// created and returned.
        /// 
        /// Logic for creating the default stream profiles:
        /// 1. Gets highest or lowest resolution available from the configurator.
        /// 2. Updates H.264 to H.265 if H.264 is not supported.
        /// 3. Creates profile.
        /// </summary>
        /// <returns>Missing default stream profiles.</returns>
        /// <exception cref="VapixProtocolException"></exception>
        public async Task<IReadOnlyCollection<StreamProfile>>
            BuildMissingDefaultStreamStorageStreamProfilesAsync(StreamProfileParameters streamProfileParameters,
                                                                CancellationToken ct)
        {
            streamProfileParameters.RequiresNotNull();

            // All inputs are gathered before any profile is built: the parameter list, the profile
            // names already stored, the resolutions and the VAPIX camera. The same data then
            // serves both qualities.
            var parameters =
                await GetStreamProfileParametersAsync(streamProfileParameters.Camera.Device, ct);

            var existingStreamProfiles =
                await streamProfileService.GetStreamProfileNamesAsync(streamProfileParameters.OnDevice, ct);

            var camera = streamProfileParameters.Camera;
            var resolutions = (await resolutionsService.GetResolutionsAsync(camera, ct)).ToReadOnlyList();
            var vapixCamera = await toVapixDeviceConverter.ToVapixCameraAsync(camera);

            var missingProfiles = new List<StreamProfile>();

            // High is checked and built before Low, so the returned collection is ordered High,
            // Low when both are missing.
            if (await IsProfileMissingAsync(StreamProfileQuality.High, vapixCamera, existingStreamProfiles))
            {
                missingProfiles.Add(await CreateProfileWithDeviceSpecificParametersAsync(streamProfileParameters,
                                                                                         StreamProfileQuality.High,
                                                                                         parameters,
                                                                                         resolutions));
            }

            if (await IsProfileMissingAsync(StreamProfileQuality.Low, vapixCamera, existingStreamProfiles))
            {
                missingProfiles.Add(await CreateProfileWithDeviceSpecificParametersAsync(streamProfileParameters,
                                                                                         StreamProfileQuality.Low,
                                                                                         parameters,
                                                                                         resolutions));
            }

            return missingProfiles.ToReadOnlyList();
        }

        /// <summary>
        /// Creates a new instance of <see cref="StreamProfile"/> with the device's
        /// default high quality stream profile settings. 
        /// </summary>
        /// <param name="camera">A camera whose default high stream
        /// profile settings are used for for the stream profile.</param>
        /// <returns>A new instance of <see cref="StreamProfile"/> with the
        /// device's default high quality stream profile settings.</returns>
        /// <exception cref="VapixProtocolException"></exception>
        public async Task<StreamProfile> GetHighStreamProfileAsync(VapixCamera camera, CancellationToken ct)
        {
            camera.RequiresNotNull();

            var parameters = await GetStreamProfileParametersAsync(camera.Device, ct);

            return await GetDefaultHighStreamProfileAsync(camera, parameters, ct);
        }

        /// <summary>
        /// Creates a new instance of <see cref="StreamProfile"/> with the device's
        /// default low quality stream profile settings.
        /// </summary>
        /// <param name="camera">A camera whose default low stream
        /// profile settings are used for for the stream profile.</param>
        /// <returns>A new instance of <see cref="StreamProfile"/> with the
        /// device's default low quality stream profile settings.</returns>
        /// <exception cref="VapixProtocolException"></exception>
        public async Task<StreamProfile> GetLowStreamProfileAsync(VapixCamera camera, CancellationToken ct)
        {
            camera.RequiresNotNull();

            var parameters = await GetStreamProfileParametersAsync(camera.Device, ct);

            return await GetDefaultLowStreamProfileAsync(camera, parameters, ct);
        }

        private static StreamProfile UpdateProfileWithProductSpecificParameters(ProductType onDeviceProductType,
                                                                                StreamProfile streamProfile)
        {
            // Only recorders get a key-frame interval, and it is derived from the profile's own
            // frame rate. Any change to the frame rate must happen before this call, or the
            // interval will not match it. The zip stream settings are passed through unchanged.
            if (onDeviceProductType == ProductType.PritaRo)
            {
                streamProfile = streamProfile.With(
                    zipStreamSettings: streamProfile.ZipStreamSettings,
                    gopLength: VideoKeyFrameIntervalCalculator
                        .GetVideoKeyFrameInterval(streamProfile.FrameRate));
            }

            return streamProfile;
        }

        private async Task<StreamProfile> CreateProfileWithDeviceSpecificParametersAsync(StreamProfileParameters streamProfileParameters,
                                                                                         StreamProfileQuality quality,
                                                                                         NameValueCollection parameters,
                                                                                         IReadOnlyCollection<Resolution> allResolutions)
        {
            // The parameters object is interpolated into the log message, so its string form ends
            // up in the log and in the error below.
            Log.Info($"Creating profile with {quality} for {streamProfileParameters}.");

            // Fails the whole build for this quality. A High profile that was already added to the
            // caller's list is lost, because the exception propagates.
            if (!TryGetResolutionsForQuality(quality, allResolutions, out var resolutions))
            {
                throw new VapixProtocolException($"No resolutions available with quality {quality} for {streamProfileParameters}.", null);
            }

            var camera = streamProfileParameters.Camera;
            var vapixCamera = await toVapixDeviceConverter.ToVapixCameraAsync(camera);
            var defaultProfile = quality == StreamProfileQuality.High
                ? await defaultStreamProfileService.GetDefaultHighStreamProfileAsync(vapixCamera)
                : await defaultStreamProfileService.GetDefaultLowStreamProfileAsync(vapixCamera);

            // The aspect ratio steers CalculateBestResolution toward a candidate matching the
            // source's shape. Its starting point is the resolution in the device's default
            // profile.
            var aspectRatio = ParseAspectRatio(parameters, (int)camera.VideoSourceIndex);
            var resolution = desiredResolutionService.CalculateBestResolution(resolutions,
                defaultProfile.VideoResolution,
                aspectRatio);

            // The resolution is applied first, the H.265 switch second, and the recorder key-frame
            // interval last, because that interval depends on the final profile.
            defaultProfile = defaultProfile.With(videoResolution: resolution);

            if (!IsH264EncodingSupported(parameters))
            {
                defaultProfile = defaultProfile.With(videoEncoding: H265Encoding);
            }

            // Unlike the non stream storage path, this path adds recorder-specific settings based
            // on the product type of the device the profile is stored on.
            return UpdateProfileWithProductSpecificParameters(streamProfileParameters.OnDeviceProductType,
                                                              defaultProfile);
        }

        /// <summary>
        /// If there are high profiles, return those.
        /// If there are no high profiles but there are profiles, default to the highest resolution profile.
        /// If there are no profiles and only low profiles, return low profiles.
        /// </summary>
        /// <param name="quality">The intended stream profile quality (High or Low)</param>
        /// <param name="allResolutions">All resolutions for the configured camera source.</param>
        /// <param name="resolutions">List of resolutions to be returned</param>
        /// <returns>Whether resolutions could be selected.</returns>
        private static bool TryGetResolutionsForQuality(StreamProfileQuality quality, IReadOnlyCollection<Resolution> allResolutions, out IList<Resolution> resolutions)
        {
            // If the filter returns nothing, the result may still be padded with one resolution
            // below. The caller then treats an empty list as a hard failure.
            resolutions = ResolutionFilter.FilterResolutionsByQuality(allResolutions, quality)
                                          .ToList();

            // If there are only Low resolutions and clicked on high profile, default to the highest resolution
            if (!resolutions.Any() && allResolutions.Any() && quality == StreamProfileQuality.High)
            {
                Log.Debug($"No high resolutions for camera using highest low.");
                // Picks the single largest resolution by pixel count. For example, with 640x480
                // (307200) and 320x240 (76800), 640x480 is chosen as the only high candidate.
                resolutions.Add(allResolutions.OrderByDescending(res => res.PixelCount)
                                              .First());
            }

            return resolutions.Any();
        }

        private Task<NameValueCollection> GetStreamProfileParametersAsync(Device device, CancellationToken ct)
        {
            // Every public entry fetches this parameter list again. Nothing is cached between
            // calls.
            var streamProfileRequest = streamProfileRequestBuilder.MakeListStreamProfileParametersRequest();

            return paramClientWrapper.GetParametersAsync(device, streamProfileRequest, ct);
        }

        private async Task<List<StreamProfile>> GetMissingStreamProfilesForNonTunnelDeviceAsync(VapixCamera camera,
                                                                                                CancellationToken ct)
        {
            var parameters = await GetStreamProfileParametersAsync(camera.Device, ct);
            var streamProfiles = new List<StreamProfile>();

            // A profile is considered present only if the parser finds it by the device's default
            // name in the parameter list fetched above. Otherwise it is built from those same
            // parameters.
            if (StreamProfileParameterParser.TryGetStreamProfile(
                    await defaultStreamProfileService.GetDefaultHighProfileNameAsync(camera),
                    parameters) == null)
            {
                streamProfiles.Add(await GetDefaultHighStreamProfileAsync(camera, parameters, ct));
            }

            // The Low check is independent of the High result. A device missing both gets two
            // profiles, High first.
            if (StreamProfileParameterParser.TryGetStreamProfile(
                    await defaultStreamProfileService.GetDefaultLowProfileNameAsync(camera),
                    parameters) == null)
            {
                streamProfiles.Add(await GetDefaultLowStreamProfileAsync(camera, parameters, ct));
            }

            return streamProfiles;
        }

        /// <summary>
        /// If there are high profiles, return those.
        /// If there are no high profiles but there are profiles, default to the highest resolution profile.
        /// If there are no profiles and only low profiles, return low profiles.
        /// </summary>
        /// <exception cref="VapixProtocolException"></exception>
        private async Task<StreamProfile> GetDefaultHighStreamProfileAsync(VapixCamera camera,
                                                                           NameValueCollection parameters,
                                                                           CancellationToken ct)
        {
            var defaultProfile = await defaultStreamProfileService.GetDefaultHighStreamProfileAsync(camera);

            // Device supported resolutions
            var deviceResolutions = await resolutionsService.GetResolutionsAsync(camera, ct);

            var highResolutions = ResolutionFilter
                .FilterResolutionsByQuality(deviceResolutions, StreamProfileQuality.High)
                .ToList();

            // If there are only Low resolutions and clicked on high profile, default to the highest resolution
            if (!highResolutions.Any())
            {
                if (deviceResolutions.Any())
                {
                    Log.Info($"No high resolutions for camera {camera} using highest low.");
                    highResolutions.Add(deviceResolutions.OrderByDescending(res => res.PixelCount)
                                                         .First());
                }
                else
                {
                    throw new VapixProtocolException(StringFormatExtensions.FormatInvariant(
                                                         "Failed to receive resolutions for camera: {0}",
                                                         camera),
                                                     null);
                }
            }

            // The aspect ratio comes from the parameters fetched once by the caller. The profile
            // itself is never re-read from the device.
            var aspectRatio = ParseAspectRatio(parameters, camera.VideoSourceIndex);

            var resolution = desiredResolutionService.CalculateBestResolution(highResolutions,
                defaultProfile.VideoResolution,
                aspectRatio);

            // Slightly modify the resolution and H264 visibility
            if (!IsH264EncodingSupported(parameters))
            {
                defaultProfile = defaultProfile.With(videoEncoding: H265Encoding);
            }

            defaultProfile = defaultProfile.With(videoResolution: resolution);

            return defaultProfile;
        }

        private async Task<bool> IsProfileMissingAsync(StreamProfileQuality quality, VapixCamera camera, IEnumerable<string> existingProfiles)
        {
            var profileName = quality == StreamProfileQuality.High
                ? await defaultStreamProfileService.GetDefaultHighProfileNameAsync(camera)
                : await defaultStreamProfileService.GetDefaultLowProfileNameAsync(camera);

            // Names are compared ordinally, so a stored profile that differs only in case counts
            // as missing and will be built again.
            return !existingProfiles.Any(p => p.Equals(profileName, StringComparison.Ordinal));
        }

        /// <summary>
        ///     If there are low resolutions, the best fitting one is used.
        ///     If there are no low resolutions, an exception is thrown.
        /// </summary>
        /// <exception cref="VapixProtocolException"></exception>
        private async Task<StreamProfile> GetDefaultLowStreamProfileAsync(VapixCamera camera,
                                                                          NameValueCollection parameters,
                                                                          CancellationToken ct)
        {
            var defaultProfile = await defaultStreamProfileService.GetDefaultLowStreamProfileAsync(camera);

            var deviceResolutions = await resolutionsService.GetResolutionsAsync(camera, ct);
            // The unfiltered list is replaced, and unlike High there is no fallback. If a device
            // has only high resolutions, this throws.
            deviceResolutions = ResolutionFilter.FilterResolutionsByQuality(deviceResolutions,
                StreamProfileQuality.Low);

            // An empty list after filtering is reported the same way as a device that returned no
            // resolutions.
            if (!deviceResolutions.Any())
            {
                Log.Warn($"Failed to receive the supported resolutions for camera: {camera}");
                throw new VapixProtocolException(StringFormatExtensions.FormatInvariant(
                                                     "Failed to receive resolutions for camera: {0}",
                                                     camera),
                                                 null);
            }

            var aspectRatio = ParseAspectRatio(parameters, camera.VideoSourceIndex);
            var resolution = desiredResolutionService.CalculateBestResolution(
                deviceResolutions,
                defaultProfile.VideoResolution,
                aspectRatio);

            // Slightly modify the resolution and H264 visibility
            if (!IsH264EncodingSupported(parameters))
            {
                defaultProfile = defaultProfile.With(videoEncoding: H265Encoding);
            }

            defaultProfile = defaultProfile.With(videoResolution: resolution);

            return defaultProfile;
        }

        private static bool IsH264EncodingSupported(NameValueCollection parameters)
        {
            HardwareId hardwareId = null;
            if (parameters[Properties.System.HardwareID] != null)
            {
                hardwareId = new HardwareId(parameters[Properties.System.HardwareID]);
            }

            // A device whose primary hardware ID equals "807" is reported as lacking H.264 even if
            // Image.Format lists it. This check runs before the format lookup so that device
            // always falls back to H.265.
            if (hardwareId != null && hardwareId.IsPrimaryIdEqual(new HardwareId("807")))
            {
                return false;
            }

            // H.264 counts as supported only when Image.Format is present and contains "h264" as a
            // substring. A missing parameter or a missing HardwareID entry yields false, so the
            // profile is switched to H.265.
            return parameters[Properties.Image.Format]?.Contains(H264Encoding) ?? false;
        }

        private static AspectRatio ParseAspectRatio(NameValueCollection response, int videoSourceIndex)
        {
            // Try getting the aspect ratio from image appearance resolution
            var aspectRatio = AspectRatio.Unknown;
            // The per-source appearance resolution is read for every non-negative source index,
            // including source 0.
            if (videoSourceIndex >= 0)
            {
                aspectRatio = AspectRatioCalculator.ParseResolutionToAspectRatio(
                    response[Image.I(videoSourceIndex)
                                  .Appearance.Resolution]);
            }

            // This fallback covers an index whose appearance resolution is missing or cannot be
            // parsed. It always reads sensor 0, whatever the video source index.
            if (aspectRatio == AspectRatio.Unknown)
            {
                // Fallback to native aspect ratio on image source sensor
                aspectRatio = AspectRatioCalculator.ParseAspectRatio(
                    response[ImageSource.I(0)
                                        .Sensor.AspectRatio]);
            }

            return aspectRatio;
        }
    }
}
