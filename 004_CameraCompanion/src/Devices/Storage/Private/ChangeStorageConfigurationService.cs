/*
 * Writes a new storage configuration to a device through the first camera in the list, then moves
 * each camera's recording rules to the disk that came back and updates the status rules for that
 * disk. If writing the configuration fails with a storage configuration error, it logs a warning
 * and stops, so no recording or status rule is touched. For each camera it reads the recording
 * configurations and splits them into a continuous and a motion entry. If a camera has neither, it
 * installs stream profile action rules for the disk. Otherwise it rewrites only the entries whose
 * storage id differs from the new disk. The status rules are updated last, for the first camera's
 * device only.
 */
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Recordings.ActionRules;
using CameraCompanion.SetupWizard.InstallCameras;
using Common.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Storage.Private
{
    internal class ChangeStorageConfigurationService : IChangeStorageConfigurationService
    {
        private readonly IStreamProfileActionRuleInstallation streamProfileActionRuleInstallation;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;
        private readonly IDeviceCapabilitiesCache deviceCapabilitiesCache;
        private readonly IRecordConfigurationService recordConfigurationService;
        private readonly IStorageConfigurationService storageConfigurationService;
        private readonly IStatusInstallation statusInstallation;

        public ChangeStorageConfigurationService(IStreamProfileActionRuleInstallation streamProfileActionRuleInstallation, 
            IRecordConfigurationService recordConfigurationService, 
            IStorageConfigurationService storageConfigurationService,
            IStatusInstallation statusInstallation,
            IToVapixDeviceConverter toVapixDeviceConverter, 
            IDeviceCapabilitiesCache deviceCapabilitiesCache)
        {
            this.streamProfileActionRuleInstallation = streamProfileActionRuleInstallation;
            this.recordConfigurationService = recordConfigurationService;
            this.storageConfigurationService = storageConfigurationService;
            this.statusInstallation = statusInstallation;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
            this.deviceCapabilitiesCache = deviceCapabilitiesCache;
        }

        /// <summary>
        /// A null configuration, a null list or an empty list is rejected before any call is made.
        /// Only the first camera is used to write the storage configuration and the status rules;
        /// every camera in the list gets its recording configuration updated.
        /// </summary>
        public async Task ChangeConfigurationAsync(IList<Camera> cameras, StorageConfiguration storageConfiguration, CancellationToken ct)
        {
            Parameter.RequiresNotNull(storageConfiguration);
            Parameter.RequiresNotNull(cameras);
            Parameter.Requires(cameras.Any(), "cameras cannot be empty");

            var camera = cameras.First();
            StorageConfiguration newStorageConfiguration = null;
            try
            {
                newStorageConfiguration = await SetDeviceStorageConfigurationAsync(camera, storageConfiguration, ct).ConfigureAwait(continueOnCapturedContext: false);
            }
            catch (StorageConfigurationException error)
            {
                // Only StorageConfigurationException is handled here, and the early return leaves
                // recording and status rules unchanged; any other exception propagates to the
                // caller.
                Log.Warn("Storage error for camera {0}, video source {1}, getting configuration, {2}", camera.SerialNumber, camera.VideoSourceIndex, error);
                return;
            }

            // The disk id comes from the configuration the service returned, not from the
            // requested one, so the rules follow whatever the device ended up with.
            await UpdateStorageConfigurationForCamerasAsync(cameras, newStorageConfiguration, ct).ConfigureAwait(continueOnCapturedContext: false);
            // The token is CancellationToken.None, so cancelling ct does not stop the status
            // update once the recording rules are done.
            await UpdateLedActionRulesAsync(camera, newStorageConfiguration.DiskId, CancellationToken.None).ConfigureAwait(continueOnCapturedContext: false);
        }

        /// <summary>
        /// Cameras are handled one at a time, in list order. A VAPIX protocol error or a removed
        /// camera is logged and the loop moves on to the next camera.
        /// </summary>
        private async Task UpdateStorageConfigurationForCamerasAsync(IEnumerable<Camera> cameras,
            StorageConfiguration storageConfiguration,
            CancellationToken ct)
        {
            foreach (var currentCamera in cameras)
            {
                // This read is outside the try, so a RepairableConfigurationException from a
                // missing continuous or motion entry ends the loop and propagates to
                // ChangeConfigurationAsync.
                var recordConfiguration = await GetRecordingConfigurationAsync(currentCamera).ConfigureAwait(continueOnCapturedContext: false);
                try
                {
                    await UpdateStorageInRecordConfigurationAsync(currentCamera, 
                        storageConfiguration.DiskId, 
                        recordConfiguration.ContinuousRecordConfiguration, 
                        recordConfiguration.MotionRecordConfiguration, 
                        ct).ConfigureAwait(continueOnCapturedContext: false);
                }
                catch (VapixProtocolException vapixProtocolException)
                {
                    Log.Warn($"{currentCamera} vapix protocol exception: {vapixProtocolException.Message}");
                }
                catch (CameraRemovedException)
                {
                    Log.Warn("{0} has been removed", currentCamera);
                }
            }
        }

        /// <summary>
        /// The status rules are given a single-element disk list. Any VapixException is logged and
        /// swallowed, so this last step never fails the whole change for that reason.
        /// </summary>
        private async Task UpdateLedActionRulesAsync(Camera camera, string diskId, CancellationToken ct)
        {
            try
            {
                await statusInstallation.UpdateStatusAsync(camera.Device, new[] { diskId }, ct).ConfigureAwait(continueOnCapturedContext: false);
            }
            catch (VapixException vapixException)
            {
                Log.Warn($"{camera} vapix exception: {vapixException.Message}");
            }
        }

        /// <summary>
        /// A camera with no recording configuration at all gets fresh rules installed. Otherwise
        /// only entries that point at another disk are rebuilt. Example: continuous on disk A and
        /// motion on disk B, with diskId B, gives a list holding only the rebuilt continuous entry.
        /// </summary>
        private async Task UpdateStorageInRecordConfigurationAsync(Camera camera, string diskId, 
            CameraRecordConfiguration currentContinuous, CameraRecordConfiguration currentMotion,
            CancellationToken ct)
        {
            // The capabilities are read before the branch because both the install path and the
            // update path need them.
            var deviceCapabilities = await deviceCapabilitiesCache.GetDeviceCapabilitiesAsync(camera.SerialNumber).ConfigureAwait(continueOnCapturedContext: false);

            // Both values are null only when GetRecordingConfigurationAsync found no entries for
            // the camera.
            if (currentContinuous == null && currentMotion == null)
            {
                var vapixCamera = await toVapixDeviceConverter.ToVapixCameraAsync(camera).ConfigureAwait(continueOnCapturedContext: false);
                await streamProfileActionRuleInstallation.InstallAsync(vapixCamera, deviceCapabilities, diskId, ct).ConfigureAwait(continueOnCapturedContext: false);
                return;
            }

            var updatedCameraRecordConfigurations = new List<CameraRecordConfiguration>();

            // The rebuilt entry copies the existing settings and replaces only the storage id with
            // diskId. An entry already on diskId is left out.
            if (currentContinuous != null && currentContinuous.StorageId != diskId)
            {
                updatedCameraRecordConfigurations.Add(new CameraRecordConfiguration(currentMotion.OnDeviceSerialNumber,
                    currentContinuous.RecordingType, currentContinuous.StreamProfile, diskId, currentContinuous.IsEnabled,
                    currentContinuous.Schedules, currentContinuous.MotionDetectionWindow, currentContinuous.ActiveScheduleIds,
                    currentContinuous.PreBuffer, currentContinuous.PostBuffer, null, null, currentContinuous.RecordingGroupId));
            }

            if (currentMotion != null && currentMotion.StorageId != diskId)
            {
                updatedCameraRecordConfigurations.Add(new CameraRecordConfiguration(currentMotion.OnDeviceSerialNumber,
                    currentMotion.RecordingType, currentMotion.StreamProfile, diskId, currentMotion.IsEnabled,
                    currentMotion.Schedules, currentMotion.MotionDetectionWindow, currentMotion.ActiveScheduleIds,
                    currentMotion.PreBuffer, currentMotion.PostBuffer, null, null, currentMotion.RecordingGroupId));
            }

            // When both entries already use diskId, the list is empty and nothing is written to
            // the camera.
            if (updatedCameraRecordConfigurations.Any())
            {
                await recordConfigurationService.SetCameraRecordConfigurationStorageAsync(camera, updatedCameraRecordConfigurations, deviceCapabilities).ConfigureAwait(continueOnCapturedContext: false);
            }
        }

        /// <summary>
        /// This thin wrapper passes the configuration before the camera, matching the service's
        /// parameter order.
        /// </summary>
        private async Task<StorageConfiguration> SetDeviceStorageConfigurationAsync(Camera camera,
            StorageConfiguration storageConfiguration,
            CancellationToken ct)
        {
            return await storageConfigurationService.SetStorageConfigurationAsync(storageConfiguration, camera, ct).ConfigureAwait(continueOnCapturedContext: false);
        }

        private async Task<RecordConfiguration> GetRecordingConfigurationAsync(Camera camera)
        {
            // The result is materialized once so it can be searched twice, for continuous and for
            // motion, without enumerating the source again. The read uses CancellationToken.None.
            var recordConfiguration = (await recordConfigurationService.GetCameraRecordConfigurationAsync(camera, CancellationToken.None).ConfigureAwait(continueOnCapturedContext: false)).ToReadOnlyList();
            // An empty result gives a pair of nulls, which leads to a fresh rule install. A
            // non-empty result that lacks either type throws instead.
            if (recordConfiguration.Any())
            {
                var continuous = GetContinuousRecordingConfiguration(recordConfiguration);
                var motion = GetMotionRecordingConfiguration(recordConfiguration);

                return new RecordConfiguration(continuous, motion);
            }

            return new RecordConfiguration(null, null);
        }

        private static CameraRecordConfiguration GetMotionRecordingConfiguration(IEnumerable<CameraRecordConfiguration> cameraRecordConfigurations)
        {
            // The first entry whose type counts as motion or custom is taken; any later matches
            // are ignored.
            var motionConfiguration = cameraRecordConfigurations.FirstOrDefault(c => c.RecordingType.IsMotionOrCustomType());
            if (motionConfiguration == null)
            {
                throw new RepairableConfigurationException("Motion action rule is missing");
            }

            return motionConfiguration;
        }

        private static CameraRecordConfiguration GetContinuousRecordingConfiguration(IEnumerable<CameraRecordConfiguration> cameraRecordConfigurations)
        {
            // Only an entry of exactly RecordingType.Continuous counts here, and the first one
            // wins.
            var continousConfiguration = cameraRecordConfigurations.FirstOrDefault(c => c.RecordingType == RecordingType.Continuous);
            if (continousConfiguration == null)
            {
                throw new RepairableConfigurationException("Continuous action rule is missing");
            }

            return continousConfiguration;
        }

        /// <summary>
        /// Holds the continuous and motion entries read for one camera. Both are null when the
        /// camera has no recording configuration.
        /// </summary>
        private class RecordConfiguration
        {
            public RecordConfiguration(CameraRecordConfiguration continuousRecordConfiguration, CameraRecordConfiguration motionRecordConfiguration)
            {
                ContinuousRecordConfiguration = continuousRecordConfiguration;
                MotionRecordConfiguration = motionRecordConfiguration;
            }

            public CameraRecordConfiguration ContinuousRecordConfiguration { get; }

            public CameraRecordConfiguration MotionRecordConfiguration { get; }
        }
    }
}
