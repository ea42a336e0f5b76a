/*
 * Checks a camera's recording setup under the RecordingConfiguration priority. It skips cameras
 * with no selected storage. Among the valid recording infos it needs both a continuous and a
 * motion entry. When any valid entry carries a recording group id, it checks the cached recording
 * groups of the camera's recorded-video device with the recording group service. Each failure
 * returns a result carrying a ConfigurationError; passing returns a result without one.
 */
using System.Linq;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.ErrorStatus;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Recordings.Info;
using CameraCompanion.Recordings.RecordedVideoProvider;
using CameraCompanion.Recordings.RecordingGroups;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Camera = CameraCompanion.Cameras.Camera;

namespace CameraCompanion.Configuration.Validators.Private.Plugins
{
    internal class RecordConfigurationValidator : IConfigurationValidatorPlugin
    {
        private readonly IRecordingInfoService recordingInfoService;
        private readonly Devices.Storage.ISelectedStorageService selectedStorageService;
        private readonly IRecordingGroupService recordingGroupService;
        private readonly IRecordedVideoProviderService recordedVideoProviderService;
        private readonly IRecordingGroupCache recordingGroupCache;
        private readonly IDeviceInfoCache deviceInfoCache;

        public RecordConfigurationValidator(
            IRecordingInfoService recordingInfoService,
            Devices.Storage.ISelectedStorageService selectedStorageService,
            IRecordingGroupService recordingGroupService,
            IRecordedVideoProviderService recordedVideoProviderService,
            IRecordingGroupCache recordingGroupCache,
            IDeviceInfoCache deviceInfoCache)
        {
            this.recordingInfoService = recordingInfoService;
            this.selectedStorageService = selectedStorageService;
            this.recordingGroupService = recordingGroupService;
            this.recordedVideoProviderService = recordedVideoProviderService;
            this.recordingGroupCache = recordingGroupCache;
            this.deviceInfoCache = deviceInfoCache;
        }

        public async Task<ValidationResult> ValidateAsync(Camera camera)
        {
            camera.RequiresNotNull(nameof(camera));

            // Without selected storage there is nothing to check, and the camera passes.
            var storage = await selectedStorageService.GetSelectedStorageAsync(camera.Id);
            if (storage == null)
            {
                Log.Info($"No storage selected for {camera}. No record configuration validation required.");
                return CreateValidResult();
            }

            // Only ValidRecordingInfo entries take part; any other entry types in the list are
            // dropped before the type checks.
            var recordingInfos = (await recordingInfoService.GetRecordingInfoListAsync(camera.Id)).OfType<ValidRecordingInfo>().ToList();

            var hasContinuousRecordingInfo = recordingInfos.Any(info => info.RecordingInfoType == RecordingInfoType.Continuous);
            var hasMotionRecordingInfo = recordingInfos.Any(info => info.RecordingInfoType == RecordingInfoType.Motion);

            // Both types must exist. A camera with only a continuous entry, for example, fails
            // here before any group lookup.
            if (!hasContinuousRecordingInfo || !hasMotionRecordingInfo)
            {
                Log.Warn($"Validation failed, continuous: '{hasContinuousRecordingInfo}', motion '{hasMotionRecordingInfo}'. {camera}.");
                return new ValidationResult(Priority.RecordingConfiguration, new ConfigurationError(camera));
            }

            // Group validation only runs when at least one valid entry references a recording
            // group; otherwise the camera already passes.
            var recordingInfo = recordingInfos.FirstOrDefault(info => info.RecordingGroupId != null);
            if (recordingInfo == null)
            {
                return CreateValidResult();
            }

            // The recording device is resolved from the serial number, while the device info is
            // read from camera.Device. Its multi-port and multi-view flags are passed on to the
            // group check.
            var device = recordedVideoProviderService.GetDevice(camera.SerialNumber);
            var recordingGroups = await recordingGroupCache.GetAsync(device, camera).ConfigureAwait(false);
            var deviceInfo = await deviceInfoCache.GetDeviceInfoAsync(camera.Device);
            var hasValidRecordingGroup = await recordingGroupService
                .HasValidRecordingGroupsAsync(camera, recordingGroups, deviceInfo.IsMultiplePortDevice, deviceInfo.IsMultipleViewDevice)
                .ConfigureAwait(false);

            if (!hasValidRecordingGroup)
            {
                Log.Warn($"Validation failed, recording groups are missing or not valid. {camera}.");
                return new ValidationResult(Priority.RecordingConfiguration, new ConfigurationError(camera));
            }

            return CreateValidResult();
        }

        /// <summary>
        /// The pass result has the same priority as the failures but no error attached.
        /// </summary>
        private static ValidationResult CreateValidResult()
        {
            return new ValidationResult(Priority.RecordingConfiguration);
        }
    }
}
