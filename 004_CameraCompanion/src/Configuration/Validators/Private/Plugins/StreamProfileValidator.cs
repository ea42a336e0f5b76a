/*
 * Checks that a camera's high and low stream profiles exist and fit its recorder, under the
 * MissingStreamProfiles priority. Both profiles are first read from the camera. Then it asks which
 * device provides recorded video for the camera's serial number. If that device is the camera
 * itself, only the presence of both profiles counts. Otherwise the recorder's cached profiles are
 * matched by the default high and low names. Both pairs must be complete and, except on mini
 * camera hardware, equal in frame rate, resolution and encoding.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.ErrorStatus;
using CameraCompanion.Configuration.Caching.Nvr;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Devices.Private;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Recordings.Profiles.Settings;
using CameraCompanion.Recordings.RecordedVideoProvider;
using Axis.Core.Contracts;
using Axis.Core.Logging;

namespace CameraCompanion.Configuration.Validators.Private.Plugins
{
    internal class StreamProfileValidator : IConfigurationValidatorPlugin
    {
        private readonly IStreamProfileHelper streamProfileHelper;
        private readonly IRecordedVideoProviderService recordedVideoProviderService;
        private readonly INvrStreamProfilesCache nvrStreamProfilesCache;
        private readonly IDefaultStreamProfileService defaultStreamProfileService;
        private readonly IDeviceInfoCache deviceInfoCache;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;

        public StreamProfileValidator(
            IStreamProfileHelper streamProfileHelper,
            IRecordedVideoProviderService recordedVideoProviderService,
            INvrStreamProfilesCache nvrStreamProfilesCache,
            IDefaultStreamProfileService defaultStreamProfileService,
            IDeviceInfoCache deviceInfoCache,
            IToVapixDeviceConverter toVapixDeviceConverter)
        {
            this.streamProfileHelper = streamProfileHelper;
            this.recordedVideoProviderService = recordedVideoProviderService;
            this.nvrStreamProfilesCache = nvrStreamProfilesCache;
            this.defaultStreamProfileService = defaultStreamProfileService;
            this.deviceInfoCache = deviceInfoCache;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
        }

        public async Task<ValidationResult> ValidateAsync(Camera camera)
        {
            camera.RequiresNotNull(nameof(camera));

            Log.Info($"Start validating stream profiles for camera {camera}.");

            // Camera profiles are fetched before the branch because both paths need them.
            var cameraStreamProfilePair = await GetCameraStreamProfilesAsync(camera).ConfigureAwait(false);

            var recoredVideoProvider = recordedVideoProviderService.Get(camera.SerialNumber);
            // The camera records its own video, so there is no recorder profile list to compare
            // against.
            if (camera.SerialNumber.Equals(recoredVideoProvider))
            {
                return CreateValidationResult(camera, cameraStreamProfilePair.HasProfiles);
            }

            var recoredVideoProviderStreamProfilePair = await GetRecorderStreamProfilesAsync(camera, recoredVideoProvider).ConfigureAwait(false);

            // Here device info is looked up by serial number. A mini camera still needs complete
            // profile pairs but skips the value comparison.
            var isMiniCamera = (await deviceInfoCache.GetDeviceInfoAsync(camera.SerialNumber).ConfigureAwait(false)).HardwareId.IsMiniCamera();
            // Because && short-circuits, IsProfilePairsSynchronized only runs once both pairs are
            // complete. Its comparisons therefore never see a null profile.
            var hasValidStreamProfiles = cameraStreamProfilePair.HasProfiles
                                         && recoredVideoProviderStreamProfilePair.HasProfiles
                                         && (isMiniCamera || IsProfilePairsSynchronized(cameraStreamProfilePair, recoredVideoProviderStreamProfilePair));

            return CreateValidationResult(camera, hasValidStreamProfiles);
        }

        /// <summary>
        /// Fetches high, then low, one after the other. A missing profile shows up later as
        /// HasProfiles being false.
        /// </summary>
        private async Task<StreamProfilePair> GetCameraStreamProfilesAsync(Camera camera)
        {
            var highStreamProfile = await streamProfileHelper
                .GetHighStreamProfileAsync(camera);

            var lowStreamProfile = await streamProfileHelper
                .GetLowStreamProfileAsync(camera);

            var profilePair = new StreamProfilePair(highStreamProfile, lowStreamProfile);

            Log.Debug($"Camera profiles: {profilePair} for {camera} on device {camera.SerialNumber}.");

            return profilePair;
        }

        /// <summary>
        /// Recorder profiles are chosen by name. The default high and low names come from the Vapix
        /// form of the camera and are matched case-sensitively against the recorder's cached list.
        /// If the list lacks, say, the default low name, Low stays null and the camera fails
        /// validation.
        /// </summary>
        private async Task<StreamProfilePair> GetRecorderStreamProfilesAsync(Camera camera, string recordedVideoProvider)
        {
            var streamProfiles = await nvrStreamProfilesCache
                .GetAsync(recordedVideoProvider)
                .ConfigureAwait(false);

            var vapixCamera = await toVapixDeviceConverter.ToVapixCameraAsync(camera);
            var highProfileName = await defaultStreamProfileService.GetDefaultHighProfileNameAsync(vapixCamera);
            var lowProfileName = await defaultStreamProfileService.GetDefaultLowProfileNameAsync(vapixCamera);

            var highStreamProfile = streamProfiles.FirstOrDefault(s => s.Name.Equals(highProfileName, StringComparison.Ordinal));
            var lowStreamProfile = streamProfiles.FirstOrDefault(s => s.Name.Equals(lowProfileName, StringComparison.Ordinal));

            var profilePair = new StreamProfilePair(highStreamProfile, lowStreamProfile);

            Log.Debug($"Recorder profiles: {profilePair} for {camera} on device {recordedVideoProvider}.");

            return profilePair;
        }

        /// <summary>
        /// Both comparisons are evaluated before they are combined, so a mismatch in low and high
        /// is each logged rather than only the first.
        /// </summary>
        private static bool IsProfilePairsSynchronized(StreamProfilePair cameraProfiles, StreamProfilePair recoredVideoProviderProfiles)
        {
            var isLowProfileSynchronized = IsProfilesSynchronized(cameraProfiles.Low, recoredVideoProviderProfiles.Low);
            var isHighProfileSynchronized = IsProfilesSynchronized(cameraProfiles.High, recoredVideoProviderProfiles.High);
            return isLowProfileSynchronized && isHighProfileSynchronized;
        }

        /// <summary>
        /// All three values must match: frame rate and encoding with ==, resolution with Equals.
        /// Profile names are not compared.
        /// </summary>
        private static bool IsProfilesSynchronized(StreamProfile cameraProfile, StreamProfile recorderProfile)
        {
            Log.Debug($"Comparing profiles. On camera: {cameraProfile} on recorder: {recorderProfile}.");

            var isProfilesSynchronized = cameraProfile.FrameRate == recorderProfile.FrameRate
                                         && cameraProfile.VideoResolution.Equals(recorderProfile.VideoResolution)
                                         && cameraProfile.VideoEncoding == recorderProfile.VideoEncoding;

            if (!isProfilesSynchronized)
            {
                Log.Warn(
                    "Stream profile " + cameraProfile.Name + " is not synchronized. Camera: "
                    + FormatStreamProfileValues(cameraProfile) + ". Recorder:" + FormatStreamProfileValues(recorderProfile));
            }

            return isProfilesSynchronized;
        }

        /// <summary>
        /// Pass and failure share a priority; only the failure carries a ConfigurationError.
        /// </summary>
        private static ValidationResult CreateValidationResult(Camera camera, bool hasValidStreamProfiles)
        {
            if (hasValidStreamProfiles)
            {
                Log.Info($"Stream profiles are valid for {camera}");
                return new ValidationResult(Priority.MissingStreamProfiles);
            }

            Log.Warn($"Stream profiles are invalid for {camera}");
            return new ValidationResult(
                Priority.MissingStreamProfiles,
                new Cameras.ErrorStatus.ConfigurationError(camera));
        }

        /// <summary>
        /// Builds the value summary used in the mismatch warning for each side.
        /// </summary>
        private static string FormatStreamProfileValues(StreamProfile profile)
        {
            return $"VideoResolution: {profile.VideoResolution}, " +
                   "VideoEncoding: " + profile.VideoEncoding + ", " +
                   $"FrameRate: {profile.FrameRate}";
        }

        /// <summary>
        /// Holds one device's high and low profiles, either of which may be null. ToString prints
        /// "null" for a missing one so that debug logging works on incomplete pairs.
        /// </summary>
        private class StreamProfilePair
        {
            internal StreamProfilePair(StreamProfile highStreamProfile, StreamProfile lowStreamProfile)
            {
                High = highStreamProfile;
                Low = lowStreamProfile;
            }

            internal StreamProfile High { get; }

            internal StreamProfile Low { get; }

            internal bool HasProfiles => Low != null && High != null;

            public override string ToString()
            {
                return "Low: " + FormatStreamProfile(Low) + ", High: " + FormatStreamProfile(High);
            }

            private static string FormatStreamProfile(StreamProfile streamProfile)
            {
                if (streamProfile == null)
                {
                    return "null";
                }
                return streamProfile.ToString();
            }
        }
    }
}
