/*
 * Builds default scheduled-recording configurations for cameras and hands them to the scheduled
 * recording service. SetDefaultStreamStorageConfigurationAsync works from a requested quality and
 * recording mode, and it attaches a recording group when the recording device is not the camera
 * itself and offers the recording-group API. The continuous and motion defaults both go through
 * SetRecordConfigurationAsync and differ only in stream profile, recording type and buffers. Each
 * path logs a VAPIX failure as a warning and rethrows it, so callers still see the error.
 */
namespace CameraCompanion.Recordings.Private
{
    using System.Threading;
    using System.Threading.Tasks;

    using Axis.Core.Contracts;
    using Axis.Core.Logging;
    using Axis.Vapix;

    using CameraCompanion.Cameras;
    using CameraCompanion.Devices;
    using CameraCompanion.Devices.Api;
    using CameraCompanion.Devices.Cache;
    using CameraCompanion.Media.StreamProfiles;
    using CameraCompanion.Recordings.ActionRules;
    using CameraCompanion.Recordings.MotionDetection;
    using CameraCompanion.Recordings.RecordingGroups;
    using CameraCompanion.Recordings.Schedules;

    internal class DefaultRecordConfigurationService : IDefaultRecordConfigurationService
    {
        private readonly IScheduledRecordingService scheduledRecordingService;
        private readonly IDefaultStreamProfileService defaultStreamProfileService;
        private readonly ISupportedMotionRecordingTypeService supportedMotionRecordingTypeService;
        private readonly IDefaultMotionBuffersSetting defaultMotionBuffersSetting;
        private readonly IApiService apiService;

        public DefaultRecordConfigurationService(
            IScheduledRecordingService scheduledRecordingService,
            IDefaultStreamProfileService defaultStreamProfileService,
            ISupportedMotionRecordingTypeService supportedMotionRecordingTypeService,
            IDefaultMotionBuffersSetting defaultMotionBuffersSetting,
            IApiService apiService)
        {
            this.scheduledRecordingService = scheduledRecordingService;
            this.defaultStreamProfileService = defaultStreamProfileService;
            this.supportedMotionRecordingTypeService = supportedMotionRecordingTypeService;
            this.defaultMotionBuffersSetting = defaultMotionBuffersSetting;
            this.apiService = apiService;
        }

        /// <summary>
        /// Configures recording of a camera's stream onto storage held by onDevice, which may be a
        /// different device from the camera. It sends the result through
        /// UpdateRecordConfigurationAsync, not the SetScheduledRecordConfigurationAsync path used
        /// by the other two public methods.
        /// </summary>
        public async Task SetDefaultStreamStorageConfigurationAsync(
            Device onDevice,
            Camera camera,
            DeviceCapabilities deviceCapabilities,
            string storageId,
            bool enableRecording,
            StreamProfileQuality quality,
            RecordingMode recordingMode,
            bool isMultiplePortDevice,
            bool isMultipleViewDevice,
            CancellationToken ct)
        {
            Parameter.RequiresNotNull(onDevice);
            Parameter.RequiresNotNull(camera);
            Parameter.RequiresNotNullOrWhiteSpace(storageId);
            // Unknown quality or mode is rejected here because the later branches only separate
            // High from everything else and Continuous from everything else.
            Parameter.Requires(quality != StreamProfileQuality.Unknown);
            Parameter.Requires(recordingMode != RecordingMode.Unknown);

            // The && short-circuits, so when the camera records to itself (same serial number) the
            // device is never asked about the recording-group API.
            var hasRecordingGroupSupport = onDevice.SerialNumber != camera.SerialNumber
                                            && await this.apiService.IsApiAvailableAsync(onDevice, "recording-group", ct);

            // Only Continuous maps to continuous recording; any other known mode becomes
            // Analytics.
            var recordingType = recordingMode == RecordingMode.Continuous ? RecordingType.Continuous : RecordingType.Analytics;
            
            var streamProfileName = await this.GetStreamProfileNameAsync(camera, quality, isMultiplePortDevice, isMultipleViewDevice);

            // The group id is built from camera, quality and mode, so it is only present when the
            // check above passed; otherwise the nullable stays null.
            var recordingGroup = hasRecordingGroupSupport ? RecordingGroupId.Create(camera, quality, recordingMode) : (RecordingGroupId?)null;

            // The two zeros sit where SetRecordConfigurationAsync passes pre- and post-buffer, so
            // this path records with no buffers.
            var scheduledRecordConfiguration = new ScheduledRecordConfiguration(
                recordingType,
                storageId,
                enableRecording,
                streamProfileName,
                null,
                0,
                0,
                null,
                recordingGroup);

            try
            {
                // The video source index is cast to int here, while the record configuration
                // itself carries no camera reference.
                await this.scheduledRecordingService.UpdateRecordConfigurationAsync(
                    onDevice,
                    camera.Device,
                    deviceCapabilities,
                    (int)camera.VideoSourceIndex,
                    scheduledRecordConfiguration,
                    isMultiplePortDevice,
                    isMultipleViewDevice,
                    ct);
            }
            catch (VapixException vapixException)
            {
                Log.Warn($"Couldn't set configuration for {camera}. {vapixException}.");
                // The bare throw keeps the original stack trace after the warning, which includes
                // the whole exception text.
                throw;
            }
        }

        /// <summary>
        /// Continuous default: the camera's default low stream profile, continuous recording type
        /// and no buffers.
        /// </summary>
        public async Task SetDefaultContinuousConfigurationAsync(
            VapixCamera camera,
            DeviceCapabilities deviceCapabilities,
            string storageId,
            bool enableContinuousRecording,
            CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera);
            Parameter.RequiresNotNullOrWhiteSpace(storageId);

            var streamProfileName = await this.defaultStreamProfileService.GetDefaultLowProfileNameAsync(camera);

            await this.SetRecordConfigurationAsync(
                camera,
                deviceCapabilities,
                RecordingType.Continuous,
                storageId,
                streamProfileName,
                enableContinuousRecording,
                ct);
        }

        /// <summary>
        /// Motion default: the recording type is whatever the device reports as supported for
        /// motion, recorded with the default high profile.
        /// </summary>
        public async Task SetDefaultMotionConfigurationAsync(
            VapixCamera camera,
            DeviceCapabilities deviceCapabilities,
            string storageId,
            bool enableMotionRecording,
            CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera);
            Parameter.RequiresNotNullOrWhiteSpace(storageId);

            // The multiple-port-but-not-multiple-view flag is passed so the supported type can
            // depend on the device's port and view layout.
            var recordingType = await this.supportedMotionRecordingTypeService.GetSupportedMotionRecordingTypeAsync(
                                    camera.Device,
                                    camera.IsMultiplePortButNotMultipleView);
            var streamProfileName = await this.defaultStreamProfileService.GetDefaultHighProfileNameAsync(camera);

            // Only this caller passes buffers; both are read from the shared default motion buffer
            // setting at call time.
            await this.SetRecordConfigurationAsync(
                camera,
                deviceCapabilities,
                recordingType,
                storageId,
                streamProfileName,
                enableMotionRecording,
                ct,
                this.defaultMotionBuffersSetting.Value.PreBuffer,
                this.defaultMotionBuffersSetting.Value.PostBuffer);
        }

        /// <summary>
        /// Picks the high default profile for High and the low one for any other quality, keyed by
        /// serial number and video source rather than by a camera object.
        /// </summary>
        private async Task<string> GetStreamProfileNameAsync(
            Camera camera,
            StreamProfileQuality quality,
            bool isMultiplePortDevice,
            bool isMultipleViewDevice)
        {
            if (quality == StreamProfileQuality.High)
            {
                return await this.defaultStreamProfileService.GetDefaultHighProfileNameAsync(
                           camera.SerialNumber,
                           camera.VideoSourceIndex,
                           isMultiplePortDevice,
                           isMultipleViewDevice);
            }

            return await this.defaultStreamProfileService.GetDefaultLowProfileNameAsync(
                       camera.SerialNumber,
                       camera.VideoSourceIndex,
                       isMultiplePortDevice,
                       isMultipleViewDevice);
        }

        /// <summary>
        /// Shared by the continuous and motion defaults; buffers default to 0, so a caller that
        /// omits them gets none.
        /// </summary>
        private async Task SetRecordConfigurationAsync(
            VapixCamera camera,
            DeviceCapabilities deviceCapabilities,
            RecordingType recordingType,
            string storageId,
            string streamProfileName,
            bool enableRecording,
            CancellationToken ct,
            int preBuffer = 0,
            int postBuffer = 0)
        {
            var scheduledRecordConfiguration = new ScheduledRecordConfiguration(
                recordingType,
                storageId,
                enableRecording,
                streamProfileName,
                null,
                preBuffer,
                postBuffer);

            try
            {
                await this.scheduledRecordingService.SetScheduledRecordConfigurationAsync(
                    camera.Device,
                    camera,
                    deviceCapabilities,
                    scheduledRecordConfiguration,
                    null,
                    true,
                    ct);
            }
            catch (VapixException vapixException)
            {
                // Unlike the stream-storage path, only the exception message is logged here, with
                // the recording type to tell the two callers apart.
                Log.Warn($"Couldn't set configuration for {recordingType} on {camera}, {vapixException.Message}.");
                throw;
            }
        }
    }
}
