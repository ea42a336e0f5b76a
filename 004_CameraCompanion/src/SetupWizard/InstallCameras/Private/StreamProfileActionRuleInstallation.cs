/*
 * Installs recording for cameras during setup. A group of install cameras that share one serial
 * number either gets stream-storage setup through a recorder, or gets its default stream profiles
 * and recording action rules set up on its own storage. In the camera flow, recording action rules
 * are listed, existing profiles are upgraded against them, missing default profiles are created,
 * the rules are listed again if anything was upgraded, and then the rules are parsed into
 * scheduled record configurations for each camera. When a camera has no configurations, default
 * motion and continuous recording are set up; when it has some, they are kept or moved to the new
 * storage id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix;
using Axis.Vapix.ActionRules;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using CameraCompanion.Devices.ActionRules;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Devices.Storage;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Events;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Recordings;
using CameraCompanion.Recordings.RecordedVideoProvider;
using CameraCompanion.Recordings.Schedules;
using CameraCompanion.SecurityMode;
using CameraCompanion.Sites.Access;
using Common.Extensions;
using Axis.Vapix.ZipStream;
using Common.FeatureToggling;

namespace CameraCompanion.SetupWizard.InstallCameras.Private
{
    internal class StreamProfileActionRuleInstallation : IStreamProfileActionRuleInstallation
    {
        #region Fields

        private readonly IActionRuleStreamProfileUpgradeService actionRuleStreamProfileUpgradeService;
        private readonly IActionRuleInstallation actionRuleInstallation;
        private readonly IDefaultStreamProfileService defaultStreamProfileService;
        private readonly IScheduledRecordingService scheduledRecordingService;
        private readonly IActionRuleService actionRuleService;
        private readonly IActionRuleHelper actionRuleHelper;
        private readonly IStreamProfileService streamProfileService;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;
        private readonly IDefaultRecordConfigurationService defaultRecordConfigurationService;
        private readonly IZipStreamClient zipStreamClient;
        private readonly IFeatureToggleService featureToggleService;
        private readonly IStreamProfileBuilderService streamProfileBuilderService;
        private readonly INvrEventConfigurationService nvrEventConfigurationService;
        private readonly IDeviceUserAccountService deviceUserService;
        private readonly IRecordedVideoProviderService recordedVideoProviderService;
        private readonly IDeviceConnectionInfoCache deviceConnectionInfoCache;
        #endregion

        #region Constructors

        /// <summary>
        /// Every dependency is injected and stored in a read-only field. No other state is kept, so
        /// one instance can serve many installs.
        /// </summary>
        public StreamProfileActionRuleInstallation(
            IActionRuleStreamProfileUpgradeService actionRuleStreamProfileUpgradeService, 
            IActionRuleInstallation actionRuleInstallation,
            IDefaultStreamProfileService defaultStreamProfileService,
            IScheduledRecordingService scheduledRecordingService,
            IActionRuleService actionRuleService,
            IActionRuleHelper actionRuleHelper,
            IStreamProfileService streamProfileService,
            IDefaultRecordConfigurationService defaultRecordConfigurationService,
            IToVapixDeviceConverter toVapixDeviceConverter,
            IZipStreamClient zipStreamClient,
            IFeatureToggleService featureToggleService,
            IStreamProfileBuilderService streamProfileBuilderService,
            INvrEventConfigurationService nvrEventConfigurationService,
            IDeviceUserAccountService deviceUserService,
            IRecordedVideoProviderService recordedVideoProviderService,
            IDeviceConnectionInfoCache deviceConnectionInfoCache
            )
        {
            this.actionRuleStreamProfileUpgradeService = actionRuleStreamProfileUpgradeService;
            this.defaultStreamProfileService = defaultStreamProfileService;
            this.scheduledRecordingService = scheduledRecordingService;
            this.actionRuleService = actionRuleService;
            this.actionRuleHelper = actionRuleHelper;
            this.streamProfileService = streamProfileService;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
            this.defaultRecordConfigurationService = defaultRecordConfigurationService;
            this.zipStreamClient = zipStreamClient;
            this.featureToggleService = featureToggleService;
            this.streamProfileBuilderService = streamProfileBuilderService;
            this.nvrEventConfigurationService = nvrEventConfigurationService;
            this.deviceUserService = deviceUserService;
            this.recordedVideoProviderService = recordedVideoProviderService;
            this.deviceConnectionInfoCache = deviceConnectionInfoCache;

            this.actionRuleInstallation = actionRuleInstallation;
        }

        #endregion

        #region Results

        /// <summary>
        /// Entry point for a non-empty group of install cameras sharing one serial number; the
        /// first element alone decides which path runs. A VapixException that escapes either path
        /// is rethrown as a CameraInstallException with RecordingsInstallationError.
        /// VapixExceptions raised inside the recorder path's try block are logged there and not
        /// rethrown, so they never reach this wrapper.
        /// </summary>
        public async Task InstallAsync(IEnumerable<InstallCamera> camerasSameSerial, CancellationToken ct)
        {
            Parameter.RequiresNotNull(camerasSameSerial);
            Parameter.Requires(camerasSameSerial.Any());

            try
            {
                // Because StorageInformation is common across devices with same serial number, we pick the first to check if its the recorder
                var installCamera = camerasSameSerial.First();

                // Prioritze setup for recorders
                if (installCamera.StorageInformation is StreamStorageInfo streamStorageInfo)
                    await SetupStreamStorageOnRecorderAsync(installCamera, streamStorageInfo, ct);
                else
                    await SetupCameraAsync(camerasSameSerial, installCamera, ct);

            }
            catch (VapixException e)
            {
                throw new CameraInstallException("Failed to set up recording", CameraInstallStatus.RecordingsInstallationError, e);
            }
        }

        /// <summary>
        /// Installs recording for one camera onto the given disk. Profiles and rules are read
        /// before the try block, so a VapixException from those reads propagates without the
        /// warning log. Later VapixExceptions are logged and rethrown unchanged.
        /// </summary>
        public async Task InstallAsync(VapixCamera camera, DeviceCapabilities deviceCapabilities, string diskId, CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera);
            Parameter.RequiresNotNullOrWhiteSpace(diskId);

            var streamProfiles = await RetrieveStreamProfilesAsync(camera.Device, ct);
            var actionRules = await actionRuleService.ListAllRecordingActionRulesOnDeviceAsync(
                camera.Device, 
                camera.Device.SerialNumber,
                ct);

            try
            {
                // The single camera is wrapped in a list so it goes through the same upgrade path
                // as a multi-camera group.
                var isAnyUpgraded = await UpgradeAndInstallMissingProfilesAsync(
                    new List<VapixCamera>() { camera },
                    streamProfiles,
                    actionRules);

                // An upgrade changes the rules on the device. Without re-listing, the parsed
                // configurations would be built from the pre-upgrade rules.
                if (isAnyUpgraded)
                {
                    actionRules = await actionRuleService.ListAllRecordingActionRulesOnDeviceAsync(camera.Device, camera.Device.SerialNumber, ct);    
                }

                await ConfigureActionRuleAsync(camera, deviceCapabilities, diskId, actionRules, ct);
            }
            catch (VapixException e)
            {
                Log.Warn("Could not set the record configuration on {0}. Message: {1}", camera, e.Message);
                throw;
            }
        }

        /// <summary>
        /// Order matters here. The camera account used by the recorder is created first, then
        /// events for this camera are enabled on the recorder, then default stream-storage profiles
        /// are created on the recorder and on the camera, and finally the action rules are
        /// installed. Any VapixException in these steps is only logged as a warning, and the caller
        /// receives no exception.
        /// </summary>
        public async Task SetupStreamStorageOnRecorderAsync(InstallCamera installCamera, StreamStorageInfo streamStorageInfo, CancellationToken ct)
        {
            // The recorder handle is built from the serial number and credentials carried in the
            // stream storage info.
            var nvrDevice = new Device(streamStorageInfo.NvrDevice.SerialNumber, streamStorageInfo.NvrDevice.Credentials);

            try
            {
                // Create user required for connecting the recorder to the camera
                await deviceUserService.AddOrUpdateUserAsync(installCamera.ToDevice(), streamStorageInfo.Credential, Axis.Vapix.UserGroup.Admin, ct);

                // Enable event capability for all children devices
                await nvrEventConfigurationService.EnableEventsAsync(nvrDevice, installCamera.SerialNumber, ct);


                // These parameters pair the recorder, with product type PritaRo, with the camera
                // being installed. They drive the recorder-side profile build.
                var spParameters = new StreamProfileParameters(nvrDevice, ProductType.PritaRo, installCamera.ToCamera(), installCamera.ProductType);
                var deviceConnectionInfo = await deviceConnectionInfoCache.GetAsync(installCamera.SerialNumber);

                // Only remember connections setups by non-tunnels (add connection info if it didn't exist already earlier)
                // Connection is used to support connection fallbacks such as not using camera credentials for HTTPS (Even if setting SSL)
                if (deviceConnectionInfo.Tunnel == null)
                {
                    // The cached entry is replaced with one whose external device info names the
                    // recorder's serial number.
                    deviceConnectionInfoCache.AddOrUpdate(
                        deviceConnectionInfo.With(externalDeviceInfo: new RecordedVideoProviderInfo(nvrDevice.SerialNumber)));
                }

                // Stream profiles needs to be on the nvr also, (not only distributed to actual children cameras)
                var streamProfileTaskRecorder = await streamProfileBuilderService.BuildMissingDefaultStreamStorageStreamProfilesAsync(spParameters, ct);
                await streamProfileService.CreateStreamProfilesAsync(nvrDevice, installCamera.IsMultipleViewDevice, streamProfileTaskRecorder, ct);


                // Create the missing stream profiles on the camera
                var cameraSpParameters = new StreamProfileParameters(installCamera.ToDevice(), installCamera.ProductType, installCamera.ToCamera(), installCamera.ProductType);
                // The camera-side parameters use the camera's own device and product type in both
                // positions.
                var streamProfileTaskCameras = await streamProfileBuilderService.BuildMissingDefaultStreamStorageStreamProfilesAsync(cameraSpParameters, ct);
                await streamProfileService.CreateStreamProfilesAsync(installCamera.ToDevice(), installCamera.IsMultipleViewDevice, streamProfileTaskCameras, ct);


                // Configure actions on the targetet camera for the stream storage
                await actionRuleInstallation.InstallStreamStorageAsync(installCamera, streamStorageInfo, ct);
            }
            catch (VapixException e)
            {
                // The full exception text is logged, not just its message.
                Log.Warn($"Failed to configure action rules on device {nvrDevice} for {installCamera}. {e}");
            }

        }

        #endregion

        #region Methods

        /// <summary>
        /// Camera path for a serial-number group. Rules are fetched once for the shared device, but
        /// only when it reports local or network storage support; otherwise an empty list is
        /// passed, so the upgrade and the rule parsing see no existing rules.
        /// </summary>
        private async Task SetupCameraAsync(
            IEnumerable<InstallCamera> camerasSameSerial,
            InstallCamera installCamera,
            CancellationToken ct)
        {
            var deviceCapabilities = installCamera.DeviceCapabilities;
            IEnumerable<StreamProfile> streamProfiles;
            

            var actionRules =
                deviceCapabilities.HasLocalStorageSupport || deviceCapabilities.HasNetworkStorageSupport
                    ? await actionRuleService.ListAllRecordingActionRulesOnDeviceAsync(installCamera.ToDevice(), installCamera.SerialNumber, ct)
                    : new List<ActionRule>();

            // The conversions run concurrently. Task.WhenAll keeps input order, so element 0
            // corresponds to camerasSameSerial.First().
            var vapixCamerasSameSerial = await Task.WhenAll(camerasSameSerial.Select(
                camera =>
                {
                    return toVapixDeviceConverter.ToVapixCameraAsync(camera);
                }));
            // Profiles are read once from the first converted camera's device and shared by the
            // whole group.
            streamProfiles = await RetrieveStreamProfilesAsync(vapixCamerasSameSerial.First().Device, ct);
            var isAnyUpgraded = await UpgradeAndInstallMissingProfilesAsync(vapixCamerasSameSerial, streamProfiles, actionRules);

            if (isAnyUpgraded)
            {
                actionRules = await actionRuleService.ListAllRecordingActionRulesOnDeviceAsync(
                    vapixCamerasSameSerial.First().Device, 
                    vapixCamerasSameSerial.First().Device.SerialNumber,
                    ct);
            }

            // The original install cameras are passed on, not the converted ones. Each camera is
            // converted again inside.
            await ConfigureActionRulesAsync(camerasSameSerial, actionRules, ct);
        }

        /// <summary>
        /// Runs the profile upgrade for each camera against the same rule and profile snapshots,
        /// then builds the missing default non-stream-storage profiles for all cameras and creates
        /// them on the first camera's device. cameras must be non-empty because First() is used.
        /// Every call here is given CancellationToken.None, so cancelling the caller's token does
        /// not stop this step.
        /// </summary>
        private async Task<bool> UpgradeAndInstallMissingProfilesAsync(
            IEnumerable<VapixCamera> cameras,
            IEnumerable<StreamProfile> streamProfiles,
            IEnumerable<ActionRule> actionRules)
        {
            Log.Info("Upgrading and installing missing stream profiles for device {0}", cameras.First());
            var isAnyUpgraded = false;
            foreach (var camera in cameras)
            {
                var isUpgraded = await actionRuleStreamProfileUpgradeService.UpgradeAsync(
                 camera.Device,
                    camera,
                    actionRules,
                    streamProfiles,
                    CancellationToken.None);

                // The results are OR-ed, so a single upgrade is enough. For example, results
                // false, true, false give true.
                isAnyUpgraded |= isUpgraded;
            }

            // Create the missing non stream storage profiles for the cameras
            var streamProfilesBeingSetup = await streamProfileBuilderService.BuildMissingDefaultNonStreamStorageStreamProfilesAsync(cameras, CancellationToken.None);
            await streamProfileService.CreateStreamProfilesAsync(cameras.First().Device, cameras.First().IsMultipleViewDevice, streamProfilesBeingSetup, CancellationToken.None);
            
            return isAnyUpgraded;
        }

        /// <summary>
        /// Only cameras whose storage info is UsableStorageInformation are configured; the others
        /// are skipped without a log entry. Cameras are handled one after another, and all of them
        /// share the same rules list.
        /// </summary>
        private async Task ConfigureActionRulesAsync(IEnumerable<InstallCamera> cameras, IEnumerable<ActionRule> actionRules, CancellationToken ct)
        {
            var usableCameras = cameras.Where(c => c.StorageInformation is UsableStorageInformation);
            foreach (var camera in usableCameras)
            {
                Log.Info($"Preparing to configure for recording on camera {camera}");

                var usableInfo = (UsableStorageInformation) camera.StorageInformation;
                var vapixCamera = await toVapixDeviceConverter.ToVapixCameraAsync(camera);

                await ConfigureActionRuleAsync(vapixCamera, camera.DeviceCapabilities, usableInfo.DiskId, actionRules, ct);
            }
        }

        /// <summary>
        /// Parses the device's recording rules into the scheduled record configurations belonging
        /// to this camera's video source, then creates them or checks them against the target
        /// storage id.
        /// </summary>
        private async Task ConfigureActionRuleAsync(VapixCamera camera, DeviceCapabilities deviceCapabilities, 
            string diskId, IEnumerable<ActionRule> actionRules, CancellationToken ct)
        {
            var scheduledConfiguration = await scheduledRecordingService.ParseToRecordConfigurationsAsync(camera.Device.SerialNumber,
                actionRules, (uint) (camera.VideoSourceIndex), 
                camera.IsMultiplePortDevice,
                camera.IsMultipleViewDevice);

            await CreateOrVerifyPreviousConfigurationsAsync(camera, deviceCapabilities, diskId, scheduledConfiguration.ToReadOnlyList(), ct);

            Log.Info($"Recording is configured on device {camera}");
        }

        /// <summary>
        /// Looks up the device profiles using the four default name prefixes: high, low, motion and
        /// continuous.
        /// </summary>
        private async Task<IEnumerable<StreamProfile>> RetrieveStreamProfilesAsync(Device device, CancellationToken ct)
        {
            var streamProfilePrefixes = new List<string>
            {
                defaultStreamProfileService.DefaultHighProfileNamePrefix,
                defaultStreamProfileService.DefaultLowProfileNamePrefix,
                defaultStreamProfileService.DefaultMotionProfileNamePrefix,
                defaultStreamProfileService.DefaultContinuousProfileNamePrefix
            };

            return await streamProfileService.GetStreamProfilesContainingNamesAsync(device, streamProfilePrefixes, ct);
        }


        /// <summary>
        /// There are three outcomes. With no configurations, default recording is set up. When
        /// every configuration already uses storageId, nothing changes. Otherwise every
        /// configuration is rewritten with storageId.
        /// </summary>
        private async Task CreateOrVerifyPreviousConfigurationsAsync(VapixCamera camera, DeviceCapabilities deviceCapabilities,
            string storageId, IReadOnlyList<ScheduledRecordConfiguration> configurations, CancellationToken ct)
        {
            if (!configurations.Any())
            {
                Log.Info("Configuring the device {0}:{1} to record.", camera.Address, camera.Port);

                await ConfigureForRecordingAsync(camera, deviceCapabilities, storageId, ct);
                return;
            }

            // An empty list was handled above, so All here is checked against at least one
            // configuration.
            if (configurations.All(s => s.StorageId == storageId))
            {
                Log.Info("Record configuration previously set on device {0}:{1} and storage location has not changed, no changes made.", camera.Address, camera.Port);
            }
            else if (configurations.Any(s => s.StorageId != storageId))
            {
                Log.Info("Record configuration previously set on device {0}:{1} but storage location has changed, updating storage location.", camera.Address, camera.Port);
            
                // The rewrites run concurrently. If any of them throws, the awaited WhenAll task
                // faults.
                await Task.WhenAll(configurations.Select(scheduledRec =>
                    SetScheduledRecordConfigurationAsync(camera, deviceCapabilities, scheduledRec, storageId, ct)));
            }
        }

        /// <summary>
        /// Motion recording is turned on unless the camera is a multiple-view device. Continuous
        /// recording follows the helper below, and both defaults target the given storage id.
        /// </summary>
        private async Task ConfigureForRecordingAsync(VapixCamera camera, DeviceCapabilities deviceCapabilities, string storageId, CancellationToken ct)
        {
            var enableMotionRecording = !camera.IsMultipleViewDevice;
            var enableContinuousRecording = await ShouldEnableContinuousRecordingByDefaultAsync(camera, ct); 

            await defaultRecordConfigurationService.SetDefaultMotionConfigurationAsync(camera, deviceCapabilities, storageId, enableMotionRecording, ct);
            await defaultRecordConfigurationService.SetDefaultContinuousConfigurationAsync(camera, deviceCapabilities, storageId, enableContinuousRecording, ct);

            // Not all cameras support multi streaming
            var supportsZipStream = await actionRuleHelper.IsMultiStreamingSupportedAsync(camera);
            if (supportsZipStream)
            {
                // The rules are listed again here because the two default configuration calls
                // above can change the rules on the device.
                var actionRules = await actionRuleService.ListAllRecordingActionRulesOnDeviceAsync(camera.Device, camera.Device.SerialNumber, ct); 
                await actionRuleService.CreateOrUpdateLowActionRuleAsync(camera.Device, camera, true, actionRules, ct);
            }
        }

        /// <summary>
        /// Continuous recording is on only when the ContinuousLowIsEnabled toggle is set, the
        /// camera is not a multiple-port device, and zip stream is reported as supported for the
        /// Operator group. For example, with the toggle on and a multiple-port camera, the result
        /// is false and the zip stream client is never queried.
        /// </summary>
        private async Task<bool> ShouldEnableContinuousRecordingByDefaultAsync(
            VapixCamera camera,
            CancellationToken ct)
        {
            var isEnabled = featureToggleService.ContinuousLowIsEnabled && !camera.IsMultiplePortDevice;

            if (isEnabled)
                isEnabled = await zipStreamClient.IsZipStreamSupportedAsync(camera, Axis.Vapix.UserGroup.Operator, ct);

            return isEnabled;
        }

        /// <summary>
        /// Copies the existing configuration with only the storage id replaced; the eighth
        /// constructor argument is passed as null. The target device is looked up by the camera's
        /// serial number through recordedVideoProviderService instead of being taken from
        /// vapixCamera.Device.
        /// </summary>
        private async Task SetScheduledRecordConfigurationAsync(VapixCamera vapixCamera, DeviceCapabilities deviceCapabilities, ScheduledRecordConfiguration scheduledRec, string storageId, CancellationToken ct)
        {
            var streamProfileName = scheduledRec.StreamProfileName;
            var recordConfig = new ScheduledRecordConfiguration(
                scheduledRec.RecordingType,
                storageId,
                scheduledRec.IsEnabled,
                streamProfileName,
                scheduledRec.ActiveScheduleIds,
                scheduledRec.PreBuffer,
                scheduledRec.PostBuffer,
                null,
                scheduledRec.RecordingGroupId);
            var device = recordedVideoProviderService.GetDevice(vapixCamera.Device.SerialNumber);

            try
            {
                await scheduledRecordingService.SetScheduledRecordConfigurationAsync(
                    device, 
                    vapixCamera,
                    deviceCapabilities, 
                    recordConfig, 
                    null, 
                    true, 
                    ct);
            }
            catch (VapixException ex)
            {
                Log.Warn("Could not configure the stream profile for {0} on {1}:{2}, Message: {3}", 
                    streamProfileName, vapixCamera.Address, vapixCamera.Port, ex.Message);
                // The warning adds the profile name and the camera address. The exception is
                // rethrown unchanged, so it faults the WhenAll in the caller.
                throw;
            }
        }
        #endregion
    }
}
