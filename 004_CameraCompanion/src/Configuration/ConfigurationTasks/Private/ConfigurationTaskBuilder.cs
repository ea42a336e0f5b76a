/*
 * Reads and writes a camera's recording, storage, schedule and stream profile setup by turning
 * each Camera into a Vapix device and delegating to the injected services. Results are folded into
 * ConfigurationInfo values, which either the injected builder or the static
 * CameraConfigurationBuilder turns into CameraConfiguration objects for callers. Read paths
 * collect record rules, the selected storage, its health status, the oldest recording and stream
 * profiles. Storage and database failures become StorageStatus values, so callers still get a
 * configuration. Write paths push one change to the device and then rebuild the configuration from
 * the stored one, without reading it back from the camera.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix;
using Axis.Vapix.Disks;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using CameraCompanion.Devices.ActionRules;
using CameraCompanion.Devices.Storage;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Recordings;
using CameraCompanion.Recordings.ActionRules;
using CameraCompanion.Recordings.MotionDetection.Vmd1;
using CameraCompanion.Recordings.Schedules;
using CameraCompanion.SetupWizard.InstallCameras;
using CameraCompanion.Sites.Access.User;
using Common.Threading;

namespace CameraCompanion.Configuration.ConfigurationTasks.Private
{
    internal class ConfigurationTaskBuilder : IConfigurationTaskBuilder
    {
        /// <summary>
        /// Used for full rebuilds from ConfigurationInfo; the shortcut rebuilds elsewhere in this
        /// class call the static CameraConfigurationBuilder instead.
        /// </summary>
        private readonly ICameraConfigurationBuilder cameraConfigurationBuilder;

        private readonly IStreamProfileActionRuleInstallation streamProfileActionRuleInstallation;

        private readonly IRecordConfigurationService recordConfigurationService;

        private readonly IStorageConfigurationService storageConfigurationService;

        private readonly IRecordingService recordingService;

        private readonly IMotionDetectionService motionDetectionService;

        private readonly IStreamProfileService streamProfileService;

        private readonly IScheduledRecordingService scheduledRecordingService;

        private readonly IActionRuleService actionRuleService;

        private readonly ICurrentUserService currentUserService;

        private readonly IActionRuleStreamProfileUpgradeService actionRuleStreamProfileUpgradeService;

        private readonly IToVapixDeviceConverter toVapixDeviceConverter;

        /// <summary>
        /// Keyed by camera serial number in GetCameraConfigurationAsync, so configuration reads for
        /// the same serial wait for each other while reads for different cameras can run at the
        /// same time. The write methods do not take this lock.
        /// </summary>
        private readonly AsyncDeviceLock deviceLock = new AsyncDeviceLock();

        /// <summary>
        /// Stores each dependency as given, without null checks, so a null one only fails when its
        /// member is first used.
        /// </summary>
        public ConfigurationTaskBuilder(ICameraConfigurationBuilder cameraConfigurationBuilder, IStreamProfileActionRuleInstallation streamProfileActionRuleInstallation, IRecordConfigurationService recordConfigurationService, IStorageConfigurationService storageConfigurationService, IRecordingService recordingService, IMotionDetectionService motionDetectionService, IStreamProfileService streamProfileService, IScheduledRecordingService scheduledRecordingService, IActionRuleService actionRuleService, ICurrentUserService currentUserService, IActionRuleStreamProfileUpgradeService actionRuleStreamProfileUpgradeService, IToVapixDeviceConverter toVapixDeviceConverter)
        {
            this.cameraConfigurationBuilder = cameraConfigurationBuilder;
            this.streamProfileActionRuleInstallation = streamProfileActionRuleInstallation;
            this.recordConfigurationService = recordConfigurationService;
            this.storageConfigurationService = storageConfigurationService;
            this.recordingService = recordingService;
            this.motionDetectionService = motionDetectionService;
            this.streamProfileService = streamProfileService;
            this.scheduledRecordingService = scheduledRecordingService;
            this.actionRuleService = actionRuleService;
            this.currentUserService = currentUserService;
            this.actionRuleStreamProfileUpgradeService = actionRuleStreamProfileUpgradeService;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
        }

        /// <summary>
        /// Each lock is released when the using block disposes it, including when
        /// GetConfigurationInfoAsync throws.
        /// </summary>
        public async Task<CameraConfiguration> GetCameraConfigurationAsync(Camera camera)
        {
            Parameter.RequiresNotNull(camera);

            using (await this.deviceLock.LockAsync(camera.SerialNumber, CancellationToken.None))
            {
                Log.Info("Update camera configuration for {0} - video source {1}", camera, camera.VideoSourceIndex);

                var info = await this.GetConfigurationInfoAsync(camera);
                Log.Info("Finished updating camera configuration for {0} - video source {1}", camera, camera.VideoSourceIndex);

                return this.cameraConfigurationBuilder.BuildCameraConfiguration(info);
            }
        }

        /// <summary>
        /// Returns the window from the motion detection service, which either finds the existing
        /// default window on the device or adds one.
        /// </summary>
        public async Task<MotionDetectionWindow> GetOrAddDefaultMotionDetectionWindowAsync(CameraConfiguration cameraConfiguration)
        {
            Parameter.RequiresNotNull(cameraConfiguration);

            var currentCamera = cameraConfiguration.Camera;
            var vapixDevice = await this.toVapixDeviceConverter.ToVapixCameraAsync(currentCamera);

            var motionWindow = await this.motionDetectionService.GetOrAddDefaultMotionDetectionWindowAsync(
                                   vapixDevice,
                                   CancellationToken.None);

            return motionWindow;
        }

        /// <summary>
        /// Writes the record configuration to the device first, then merges it into the stored
        /// configuration. No device read follows, so the result reflects what was sent rather than
        /// what the camera holds.
        /// </summary>
        public async Task<CameraConfiguration> SetCameraRecordConfigurationAsync(CameraRecordConfiguration cameraRecordConfiguration, CameraConfiguration storedCameraConfiguration)
        {
            Parameter.RequiresNotNull(cameraRecordConfiguration);
            Parameter.RequiresNotNull(storedCameraConfiguration);

            var currentCamera = storedCameraConfiguration.Camera;
            var vapixDevice = await this.toVapixDeviceConverter.ToVapixCameraAsync(currentCamera);

            await this.recordConfigurationService.SetCameraRecordConfigurationAsync(vapixDevice, cameraRecordConfiguration, false);

            return this.cameraConfigurationBuilder.BuildCameraConfiguration(cameraRecordConfiguration, storedCameraConfiguration);
        }

        /// <summary>
        /// The target device comes from streamProfileParameters.VapixCamera, not from
        /// storedCameraConfiguration.Camera, so callers must keep the two describing the same
        /// camera.
        /// </summary>
        public async Task<CameraConfiguration> SetScheduleConfigurationAsync(CameraRecordConfiguration cameraRecordConfiguration, CameraConfiguration storedCameraConfiguration, UpdateStreamProfileParameters streamProfileParameters)
        {
            Parameter.RequiresNotNull(cameraRecordConfiguration);
            Parameter.RequiresNotNull(storedCameraConfiguration);
            Parameter.RequiresNotNull(streamProfileParameters);

            // Reads cameraRecordConfiguration.StreamProfile.Name, so the record configuration must
            // carry a stream profile.
            var scheduledRecordConfiguration = BuildScheduledRecordConfiguration(cameraRecordConfiguration);
            var scheduleRecordParameters = BuildScheduleRecordParameters(
                                           cameraRecordConfiguration,
                                           streamProfileParameters,
                                           scheduledRecordConfiguration);

            await this.scheduledRecordingService.SetScheduledRecordConfigurationAsync(scheduleRecordParameters);

            return this.cameraConfigurationBuilder.BuildCameraConfiguration(cameraRecordConfiguration, storedCameraConfiguration);
        }

        /// <summary>
        /// Reads the recording action rules from the stored camera's device and passes them in, so
        /// the switch update works on the rules currently on the device.
        /// </summary>
        public async Task<CameraConfiguration> SetLowActionRuleSwitchAsync(CameraConfiguration storedCameraConfiguration, UpdateStreamProfileParameters streamProfileParameters)
        {
            Parameter.RequiresNotNull(storedCameraConfiguration);
            Parameter.RequiresNotNull(streamProfileParameters);

            var recordingActionRules = await this.actionRuleService.ListAllRecordingActionRulesOnDeviceAsync(storedCameraConfiguration.Camera.Device, CancellationToken.None);

            await this.actionRuleService.UpdateLowActionRuleSwitchAsync(streamProfileParameters.Camera, streamProfileParameters.IsMultistreamingEnabled, recordingActionRules, CancellationToken.None);

            // Only the action rules change, so the stored configuration is rebuilt with its
            // existing storage status.
            return CameraConfigurationBuilder.BuildCameraConfiguration(storedCameraConfiguration, storedCameraConfiguration.StorageStatus);
        }

        /// <summary>
        /// Storage is set once, through the first configuration's camera. Each configuration's
        /// record rules are then moved to the returned disk and re-read one camera at a time. The
        /// input must hold at least one configuration.
        /// </summary>
        public async Task<IEnumerable<CameraConfiguration>> SetStorageConfigurationAsync(StorageConfiguration storageConfiguration, IList<CameraConfiguration> currentConfigurations)
        {
            Parameter.RequiresNotNull(storageConfiguration);
            Parameter.RequiresNotNull(currentConfigurations);
            Parameter.Requires(currentConfigurations.Any(), "current configurations cannot be empty");

            Camera camera = currentConfigurations.First().Camera;

            var storageStatus = StorageStatus.Unknown;
            StorageConfiguration newStorageConfiguration;
            IList<StorageConfiguration> storageConfigurations;
            try
            {
                newStorageConfiguration = await this.SetDeviceStorageConfigurationAsync(storageConfiguration, camera);
                // The storage list is fetched after the set call, so it includes the storage just
                // created or changed.
                storageConfigurations = await this.storageConfigurationService.RetrieveStorageConfigurationsAsync(camera, CancellationToken.None);
            }
            catch (StorageConfigurationException e)
            {
                if (storageConfiguration.IsNetworkShare)
                {
                    storageStatus = StorageStatus.NetworkShareError;
                }
                else if (storageConfiguration.IsSDCard)
                {
                    storageStatus = StorageStatus.SDCardError;
                }

                Log.Warn(
                    "Storage error for camera {0}, video source {1}, getting configuration, {2}",
                    camera.SerialNumber,
                    camera.VideoSourceIndex,
                    e);

                // ToList materialises the projection, so the builder runs once per configuration
                // here rather than each time the caller enumerates.
                return currentConfigurations.Select(c =>
                {
                    var result = CameraConfigurationBuilder.BuildCameraConfiguration(
                        c,
                        storageStatus);

                    return result;
                })
                .ToList();
            }

            var newConfigurationInfos = new List<ConfigurationInfo>();
            foreach (var configuration in currentConfigurations)
            {
                var currentCamera = configuration.Camera;

                RecordConfigurationInfo recordInfo = null;
                StorageConfiguration selectedStorageConfiguration = null;
                DateTime? oldestRecording = null;

                try
                {
                    // Points the camera's record rules at the new disk before re-reading them. The
                    // selected storage is then found from the updated continuous rule.
                    await this.UpdateCameraStorageConfigurationAsync(newStorageConfiguration, configuration);

                    recordInfo = await this.GetRecordingConfigurationAsync(currentCamera);

                    selectedStorageConfiguration = GetSelectedStorageConfiguration(storageConfigurations, recordInfo);

                    storageStatus = GetStorageStatus(selectedStorageConfiguration);

                    // The oldest recording is only asked for when the storage is healthy and
                    // selected. For NoStorage, error or Unknown statuses, oldestRecording stays
                    // null.
                    if ((storageStatus == StorageStatus.NetworkShare || storageStatus == StorageStatus.SDCard) && selectedStorageConfiguration != null)
                    {
                        oldestRecording = await this.recordingService.GetOldestRecordingAsync(camera, selectedStorageConfiguration.DiskId, CancellationToken.None);
                    }
                }
                catch (VapixProtocolException e)
                {
                    storageStatus = GetDatabaseErrorStorageStatusOrRethrow(e, selectedStorageConfiguration);
                }
                catch (CameraRemovedException)
                {
                    Log.Warn("{0} has been removed", camera);
                }

                var storageConfigurationInfo = new StorageConfigurationInfo(
                    storageStatus,
                    storageConfigurations,
                    selectedStorageConfiguration,
                    oldestRecording);

                var info = new ConfigurationInfo(
                    currentCamera,
                    recordInfo ?? new RecordConfigurationInfo(null, null),
                    storageConfigurationInfo,
                    configuration.StreamProfiles);

                newConfigurationInfos.Add(info);

                // Reset for next round
                recordInfo = null;
                selectedStorageConfiguration = null;
                oldestRecording = null;
            }

            return this.cameraConfigurationBuilder.BuildCameraConfigurations(newConfigurationInfos);
        }

        public async Task<CameraConfiguration> SetStreamProfilesAsync(IEnumerable<StreamProfile> streamProfiles, CameraConfiguration storedConfiguration)
        {
            Parameter.RequiresNotNull(streamProfiles);
            Parameter.RequiresNotNull(storedConfiguration);

            await this.UpdateStreamProfilesOnCameraAsync(storedConfiguration.Camera.Device, streamProfiles);

            return CameraConfigurationBuilder.BuildCameraConfiguration(
                storedConfiguration,
                streamProfiles);
        }

        /// <summary>
        /// Called from both the read path and the storage update loop, so a database write failure
        /// maps to the same status in both. The disk type picks the status: an SD card gives
        /// SDCardCameraDatabaseError, and anything else, including a null selection, gives
        /// NetworkShareCameraDatabaseError.
        /// </summary>
        private static StorageStatus GetDatabaseErrorStorageStatusOrRethrow(VapixProtocolException e, StorageConfiguration selectedStorageConfiguration)
        {
            if (IsCameraDatabaseWriteError(e))
            {
                Log.Warn("Storage error probably because of camera database write error");

                return selectedStorageConfiguration?.IsSDCard == true
                                   ? StorageStatus.SDCardCameraDatabaseError
                                   : StorageStatus.NetworkShareCameraDatabaseError;
            }

            e.Rethrow();

            // ReSharper disable once HeuristicUnreachableCode
            return StorageStatus.Unknown;
        }

        /// <summary>
        /// IsStorageUpdated is always false here because schedule changes do not move recordings to
        /// another disk.
        /// </summary>
        private static ScheduledRecordParameters BuildScheduleRecordParameters(CameraRecordConfiguration cameraRecordConfiguration, UpdateStreamProfileParameters streamProfileParameters, ScheduledRecordConfiguration scheduledRecordConfiguration)
        {
            var scheduleParameters = new ScheduledRecordParameters
            {
                HasLowSwitchChanged = streamProfileParameters.IsSwitchingLowActionRuleOnOrOff,
                IsMultistreamingEnabled = streamProfileParameters.IsMultistreamingEnabled,
                IsStorageUpdated = false,
                MotionDetectionWindow = cameraRecordConfiguration.MotionDetectionWindow,
                ScheduledRecordConfiguration = scheduledRecordConfiguration,
                VapixDevice = streamProfileParameters.VapixCamera
            };

            return scheduleParameters;
        }

        /// <summary>
        /// Only the stream profile's name goes into the scheduled configuration, not the profile
        /// object.
        /// </summary>
        private static ScheduledRecordConfiguration BuildScheduledRecordConfiguration(
            CameraRecordConfiguration cameraRecordConfiguration)
        {
            var scheduledRecordConfiguration = new ScheduledRecordConfiguration(
                cameraRecordConfiguration.RecordingType,
                cameraRecordConfiguration.StorageId,
                cameraRecordConfiguration.IsEnabled,
                cameraRecordConfiguration.StreamProfile.Name,
                cameraRecordConfiguration.ActiveScheduleIds,
                cameraRecordConfiguration.PreBuffer,
                cameraRecordConfiguration.PostBuffer,
                cameraRecordConfiguration.ConditionDescriptions);

            return scheduledRecordConfiguration;
        }

        /// <summary>
        /// Locals start as empty defaults so the returned info is complete even when the try block
        /// stops early. Values read before a StorageConfigurationException are kept.
        /// </summary>
        private async Task<ConfigurationInfo> GetConfigurationInfoAsync(Camera camera)
        {
            var recordInfo = new RecordConfigurationInfo(null, null);
            IList<StorageConfiguration> storageConfigurations = new List<StorageConfiguration>();
            StorageConfiguration selectedStorageConfiguration = null;
            DateTime? oldestRecording = null;
            var streamProfiles = Enumerable.Empty<StreamProfile>();

            StorageStatus storageStatus;

            try
            {
                // Non-administrators skip the record, storage and recording reads and get an empty
                // info from GetEmptyConfigurationInfoAsync.
                if (this.currentUserService.CurrentUserAccessLevel != UserAccessLevel.Administrator)
                {
                    return await this.GetEmptyConfigurationInfoAsync(camera);
                }

                // Can throw RepairableConfigurationException when only one of the continuous and
                // motion rules exists. That exception is not caught here and reaches the caller.
                recordInfo = await this.GetRecordingConfigurationAsync(camera);

                storageConfigurations = await this.storageConfigurationService.RetrieveStorageConfigurationsAsync(
                                            camera,
                                            CancellationToken.None);

                selectedStorageConfiguration = GetSelectedStorageConfiguration(storageConfigurations, recordInfo);

                storageStatus = GetStorageStatus(selectedStorageConfiguration);

                if ((storageStatus == StorageStatus.NetworkShare || storageStatus == StorageStatus.SDCard) && selectedStorageConfiguration != null)
                {
                    // Only this call's protocol errors are mapped to a database error status.
                    // Protocol errors from the earlier reads leave the method.
                    try
                    {
                        oldestRecording = await this.recordingService.GetOldestRecordingAsync(camera, selectedStorageConfiguration.DiskId, CancellationToken.None);
                    }
                    catch (VapixProtocolException e)
                    {
                        storageStatus = GetDatabaseErrorStorageStatusOrRethrow(e, selectedStorageConfiguration);
                    }
                }

                var vapixDevice = await this.toVapixDeviceConverter.ToVapixCameraAsync(camera);

                // Only reached when no exception came before it. After a
                // StorageConfigurationException the stream profile list stays empty.
                streamProfiles = await this.streamProfileService.GetHighAndLowStreamProfilesAsync(vapixDevice, CancellationToken.None);
            }
            catch (StorageConfigurationException e)
            {
                // Unknown is assigned here because storageStatus has no initial value and must be
                // definitely assigned before it is used below.
                storageStatus = StorageStatus.Unknown;
                Log.Warn("Storage error for camera {0}, video source {1}, getting configuration, {2}", camera.SerialNumber, camera.VideoSourceIndex, e);
            }

            var storageConfigurationInfo = new StorageConfigurationInfo(
                storageStatus,
                storageConfigurations,
                selectedStorageConfiguration,
                oldestRecording);

            return new ConfigurationInfo(
                camera,
                recordInfo,
                storageConfigurationInfo,
                streamProfiles);
        }

        /// <summary>
        /// For non-administrators it only checks whether stream profiles and action rules need an
        /// upgrade. It throws instead of returning when they do, so that condition reaches the
        /// caller rather than being hidden as an empty configuration.
        /// </summary>
        private async Task<ConfigurationInfo> GetEmptyConfigurationInfoAsync(Camera camera)
        {
            var vapixDevice = await this.toVapixDeviceConverter.ToVapixCameraAsync(camera);
            var streamProfiles = await this.streamProfileService.GetNewAndOldStreamProfilesAsync(vapixDevice, CancellationToken.None);

            if (this.actionRuleStreamProfileUpgradeService.IsUpgradeNeeded(vapixDevice, streamProfiles))
            {
                throw new UpgradeStreamProfilesAndActionRulesException(
                    string.Format(CultureInfo.InvariantCulture, "Action rules and stream profile update needed for {0}.", camera));
            }

            // Unknown status and an empty storage list stand for data that was not read, not for a
            // camera without storage.
            return new ConfigurationInfo(camera, new RecordConfigurationInfo(null, null), new StorageConfigurationInfo(StorageStatus.Unknown, new List<StorageConfiguration>(), null, null), streamProfiles);
        }

        /// <summary>
        /// An empty result from the device means no recording rules are installed yet and gives an
        /// info with both rules null. A non-empty result must contain both a continuous and a
        /// motion or custom rule.
        /// </summary>
        private async Task<RecordConfigurationInfo> GetRecordingConfigurationAsync(Camera camera)
        {
            var vapixCamera = await this.toVapixDeviceConverter.ToVapixCameraAsync(camera);
            var result = await this.recordConfigurationService.GetCameraRecordConfigurationAsync(vapixCamera, CancellationToken.None);

            if (result.Any())
            {
                // The continuous rule is looked up first, so when both rules are missing the error
                // names the continuous rule.
                var continuousRecordConfiguration = GetContinuousRecordingConfiguration(result);
                var motionRecordConfiguration = GetMotionRecordingConfiguration(result);

                return new RecordConfigurationInfo(
                    continuousRecordConfiguration,
                    motionRecordConfiguration);
            }

            return new RecordConfigurationInfo(null, null);
        }

        /// <summary>
        /// The first rule whose type counts as motion or custom wins. Any later matching rules are
        /// ignored.
        /// </summary>
        private static CameraRecordConfiguration GetMotionRecordingConfiguration(IEnumerable<CameraRecordConfiguration> result)
        {
            var motionRecordConfiguration = result.FirstOrDefault(recConf => recConf.RecordingType.IsMotionOrCustomType());
            if (motionRecordConfiguration == null)
            {
                throw new RepairableConfigurationException("Motion action rule is missing");
            }

            return motionRecordConfiguration;
        }

        /// <summary>
        /// Matches only RecordingType.Continuous. If several rules match, the first is taken.
        /// </summary>
        private static CameraRecordConfiguration GetContinuousRecordingConfiguration(IEnumerable<CameraRecordConfiguration> result)
        {
            var continuousRecordConfiguration = result.FirstOrDefault(recConf => recConf.RecordingType == RecordingType.Continuous);
            if (continuousRecordConfiguration == null)
            {
                throw new RepairableConfigurationException("Continuous action rule is missing");
            }

            return continuousRecordConfiguration;
        }

        private async Task UpdateCameraStorageConfigurationAsync(StorageConfiguration storageConfiguration, CameraConfiguration configuration)
        {
            var vapixCamera = await this.toVapixDeviceConverter.ToVapixCameraAsync(configuration.Camera);

            await this.UpdateStorageInRecordConfigurationAsync(
                storageConfiguration.DiskId,
                configuration.ContinuousRecordConfiguration,
                configuration.MotionRecordConfiguration,
                vapixCamera);
        }

        /// <summary>
        /// With no record rules at all, the stream profile action rules are installed pointing at
        /// the disk. Otherwise only rules on a different disk are rebuilt with the new disk id, and
        /// every other field is copied. For example, with continuous on disk A, motion on disk B
        /// and a diskId of B, only the continuous rule is sent. If both are already on B, nothing
        /// is sent.
        /// </summary>
        private async Task UpdateStorageInRecordConfigurationAsync(string diskId, CameraRecordConfiguration currentContinuous, CameraRecordConfiguration currentMotion, VapixCamera camera)
        {
            if (currentContinuous != null || currentMotion != null)
            {
                var newConfigurations = new List<CameraRecordConfiguration>();
                if (currentContinuous != null && currentContinuous.StorageId != diskId)
                {
                    newConfigurations.Add(new CameraRecordConfiguration(
                        currentContinuous.RecordingType,
                        currentContinuous.StreamProfile,
                        diskId,
                        currentContinuous.IsEnabled,
                        currentContinuous.Schedules,
                        currentContinuous.MotionDetectionWindow,
                        currentContinuous.ActiveScheduleIds,
                        currentContinuous.PreBuffer,
                        currentContinuous.PostBuffer));
                }

                if (currentMotion != null && currentMotion.StorageId != diskId)
                {
                    newConfigurations.Add(
                        new CameraRecordConfiguration(
                            currentMotion.RecordingType,
                            currentMotion.StreamProfile,
                            diskId,
                            currentMotion.IsEnabled,
                            currentMotion.Schedules,
                            currentMotion.MotionDetectionWindow,
                            currentMotion.ActiveScheduleIds,
                            currentMotion.PreBuffer,
                            currentMotion.PostBuffer));
                }

                if (newConfigurations.Any())
                {
                    await this.recordConfigurationService.SetCameraRecordConfigurationStorageAsync(camera, newConfigurations);
                }
            }
            else
            {
                await this.streamProfileActionRuleInstallation.InstallAsync(camera, diskId);
            }
        }

        /// <summary>
        /// The selection comes only from the continuous rule's StorageId. The result is null when
        /// there is no continuous rule or when no storage has that disk id.
        /// </summary>
        private static StorageConfiguration GetSelectedStorageConfiguration(IEnumerable<StorageConfiguration> configurations, RecordConfigurationInfo recordInfo)
        {
            var recordConfig = recordInfo.ContinuousRecordConfiguration;
            if (recordConfig != null)
            {
                // Disk ids are compared with ordinary string equality, so a difference in case
                // counts as a different disk.
                var selectedDevice = configurations.FirstOrDefault(storage => storage.DiskId == recordConfig.StorageId);
                return selectedDevice;
            }

            return null;
        }

        [SuppressMessage("StyleCop.CSharp.ReadabilityRules", "SA1118:ParameterMustNotSpanMultipleLines", Justification = "Suppressing rule to be able to use string.Format for readability.")]
        private static StorageStatus GetStorageStatus(StorageConfiguration configuration)
        {
            if (configuration?.Disk == null)
            {
                return StorageStatus.NoStorage;
            }

            var disk = configuration.Disk;
            if (configuration.IsSDCard)
            {
                if (disk.Status == DiskStatus.Connected &&
                    disk.FileSystem == DiskFileSystem.Ext4 &&
                    !configuration.Disk.IsDiskFull &&
                    !configuration.Disk.IsDiskLocked &&
                    !configuration.Disk.IsDiskReadOnly)
                {
                    return StorageStatus.SDCard;
                }

                // The log records each disk flag, so the failed condition can be seen from the
                // log.
                Log.Warn(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "Storage error {0}. ConnectionStatus: {1}, IsFull: {2}, IsLocked: {3}, IsReadonly: {4}, FileSystem: {5}",
                        disk.Id,
                        disk.Status,
                        disk.IsDiskFull,
                        disk.IsDiskLocked,
                        disk.IsDiskReadOnly,
                        disk.FileSystem));

                return StorageStatus.SDCardError;
            }

            if (configuration.IsNetworkShare)
            {
                if (disk.Status == DiskStatus.Connected &&
                    !configuration.Disk.IsDiskFull &&
                    !configuration.Disk.IsDiskLocked &&
                    !configuration.Disk.IsDiskReadOnly)
                {
                    return StorageStatus.NetworkShare;
                }

                Log.Warn(
                    "Share storage error ConnectionStatus:{0}, IsFull:{1}, IsLocked:{2}, IsReadonly:{3}",
                    disk.Status,
                    disk.IsDiskFull,
                    disk.IsDiskLocked,
                    disk.IsDiskReadOnly);

                return StorageStatus.NetworkShareError;
            }

            return StorageStatus.Unknown;
        }

        /// <summary>
        /// Returns the storage configuration produced by the service. Its DiskId is what the caller
        /// writes into each camera's record rules.
        /// </summary>
        private async Task<StorageConfiguration> SetDeviceStorageConfigurationAsync(StorageConfiguration storageConfiguration, Camera camera)
        {
            return await this.storageConfigurationService.SetStorageConfigurationAsync(storageConfiguration, camera);
        }

        /// <summary>
        /// True only when the inner exception is a WebException with status ProtocolError whose
        /// response is an HttpWebResponse with code 400. Timeouts, other codes or a missing
        /// response all give false.
        /// </summary>
        private static bool IsCameraDatabaseWriteError(VapixProtocolException e)
        {
            var innerException = e.InnerException as WebException;
            var response = innerException?.Response as HttpWebResponse;

            return response != null && innerException.Status == WebExceptionStatus.ProtocolError &&
                   response.StatusCode == HttpStatusCode.BadRequest;
        }

        /// <summary>
        /// Profiles are updated one after another in enumeration order. If one update throws, the
        /// earlier updates stay on the device and the later ones are not attempted, and the caller
        /// gets no rebuilt configuration.
        /// </summary>
        private async Task UpdateStreamProfilesOnCameraAsync(Device device, IEnumerable<StreamProfile> streamProfiles)
        {
            foreach (var streamProfile in streamProfiles)
            {
                await this.streamProfileService.UpdateStreamProfileAsync(device, streamProfile, CancellationToken.None);
            }
        }
    }
}
