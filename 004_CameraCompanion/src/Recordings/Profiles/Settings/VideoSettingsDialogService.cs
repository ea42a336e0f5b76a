/*
 * Prepares and applies the camera video-settings dialog. Loading refreshes caches, then finds the
 * camera's default high and low stream profiles. It also gathers storage, multistreaming,
 * resolution and device-type facts into dialog parameters, or returns null when either profile is
 * missing. Applying runs PerformChangesAsync as a camera operation of the configuration service.
 * That operation writes both new profiles, updates the low-stream action rule, pushes the enabled
 * recording rules again, and refreshes caches at the end.
 */
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix.ActionRules;
using CameraCompanion.Devices;
using CameraCompanion.Devices.ActionRules;
using CameraCompanion.Media.StreamProfiles.Resolutions;
using CameraCompanion.Recordings.ActionRules;
using System.Linq;
using System.Threading.Tasks;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Cameras;
using CameraCompanion.Configuration.Caching;
using CameraCompanion.Configuration.Operations;
using CameraCompanion.Devices.Storage;
using CameraCompanion.Recordings.RecordedVideoProvider;
using CameraCompanion.Devices.DeviceConnection;

namespace CameraCompanion.Recordings.Profiles.Settings
{
    internal class VideoSettingsDialogService : IVideoSettingsDialogService
    {
        private readonly IActionRuleService actionRuleService;
        private readonly IStreamProfileService streamProfileService;
        private readonly IStreamProfileHelper streamProfileHelper;
        private readonly ICacheRefreshService cacheRefreshService;
        private readonly IConfigurationService configurationService;
        private readonly IResolutionsService resolutionsService;
        private readonly IActionRuleHelper actionRuleHelper;
        private readonly IRecordActionRuleService recordActionRuleService;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;
        private readonly ISelectedStorageService selectedStorageService;
        private readonly ISultanDeviceService sultanDeviceService;
        private readonly IRecordedVideoProviderService recordedVideoProviderService;
        private readonly IDeviceConnectionInfoCache connectionInfoCache;

        public VideoSettingsDialogService(
            IActionRuleService actionRuleService,
            IStreamProfileService streamProfileService,
            IStreamProfileHelper streamProfileHelper,
            ICacheRefreshService cacheRefreshService,
            IConfigurationService configurationService,
            IResolutionsService resolutionsService,
            IActionRuleHelper actionRuleHelper,
            IRecordActionRuleService recordActionRuleService,
            IToVapixDeviceConverter toVapixDeviceConverter,
            ISelectedStorageService selectedStorageService,
            ISultanDeviceService sultanDeviceService,
            IRecordedVideoProviderService recordedVideoProviderService,
            IDeviceConnectionInfoCache connectionInfoCache)
        {
            this.actionRuleService = actionRuleService;
            this.streamProfileService = streamProfileService;
            this.streamProfileHelper = streamProfileHelper;
            this.cacheRefreshService = cacheRefreshService;
            this.configurationService = configurationService;
            this.resolutionsService = resolutionsService;
            this.actionRuleHelper = actionRuleHelper;
            this.recordActionRuleService = recordActionRuleService;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
            this.selectedStorageService = selectedStorageService;
            this.sultanDeviceService = sultanDeviceService;
            this.recordedVideoProviderService = recordedVideoProviderService;
            this.connectionInfoCache = connectionInfoCache;
        }

        public async Task<VideoSettingsDialogParameters> GetVideoSettingsDialogParametersAsync(Camera camera)
        {
            Parameter.RequiresNotNull(camera);

            // This runs before every lookup below, so they read refreshed caches and newly fetched
            // resolutions instead of state from an earlier session.
            await cacheRefreshService.RefreshCachesAsync(camera, true);
            await resolutionsService.ClearCacheAsync(camera.Device);

            var highStreamProfile = await streamProfileHelper.GetHighStreamProfileAsync(camera);
            var lowStreamProfile = await streamProfileHelper.GetLowStreamProfileAsync(camera);

            // Both profiles are required. A missing one is logged with which side is present, and
            // the caller gets null instead of parameters.
            if (highStreamProfile == null || lowStreamProfile == null)
            {
                Log.Warn($"High and or low stream profile is missing: High present:" +
                                                    $"{highStreamProfile != null}, low present: {lowStreamProfile != null}");
                return null;
            }

            var storage = await selectedStorageService.GetSelectedStorageAsync(camera.Id);
            var isStorageSet = storage != null;
            var vapixCamera = await toVapixDeviceConverter.ToVapixCameraAsync(camera);
            // The && short-circuits: with no selected storage, the device support check is skipped
            // and multistreaming is reported unsupported.
            var isMultistreamingSupported = isStorageSet && await actionRuleHelper.IsMultiStreamingSupportedAsync(vapixCamera);
            // The enabled state comes from whether a low action rule already exists, whatever the
            // storage state.
            var isMultistreamingEnabled = await actionRuleHelper.HasLowActionRuleAsync(camera);

            var resolutions = await resolutionsService.GetResolutionsAsync(camera, System.Threading.CancellationToken.None);
            var isSultanDevice = await sultanDeviceService.IsSultanDeviceAsync(camera.SerialNumber);

            return new VideoSettingsDialogParameters(
                camera,
                highStreamProfile,
                lowStreamProfile,
                resolutions,
                isMultistreamingSupported,
                isMultistreamingEnabled,
                isSultanDevice);
        }

        public Task ApplyDialogChangesAsync(Camera camera, IVideoSettingsDialogViewModel viewModel)
        {
            Parameter.RequiresNotNull(camera);
            Parameter.RequiresNotNull(viewModel);

            // The work is wrapped in a CameraOperation, so the lambda receives the camera that the
            // configuration service passes to it, and the returned task is that service's task.
            return configurationService.ConfigureCameraAsync(camera,
                new CameraOperation(c => PerformChangesAsync(c, viewModel)));
        }

        private async Task PerformChangesAsync(Camera camera, IVideoSettingsDialogViewModel viewModel)
        {
            var newHighProfile = viewModel.GetNewHighStreamProfile();
            var newLowProfile = viewModel.GetNewLowStreamProfile();
            // rvp is the device returned for this camera's serial number. It may be the camera's
            // own device.
            var rvp = recordedVideoProviderService.GetDevice(camera.SerialNumber);

            // Profiles are also written to rvp when it is a different device and the camera's
            // device has no tunnel in its connection info.
            if (rvp != camera.Device && await IsTunnelDeviceAsync(camera.Device) == false)
            {
                await UpdateStreamProfilesAsync(rvp, newHighProfile, newLowProfile);

            }

            // The camera's own device is always updated, after rvp when rvp is updated too.
            await UpdateStreamProfilesAsync(camera.Device, newHighProfile, newLowProfile);

            var recordingActionRules = await recordActionRuleService.GetActionRulesAsync(camera);

            var vapixCamera = await toVapixDeviceConverter.ToVapixCameraAsync(camera);

            // The low-stream rule is created or updated on rvp, using the dialog's multistreaming
            // flag and the recording rules read just before.
            await actionRuleService.CreateOrUpdateLowActionRuleAsync(rvp, vapixCamera, viewModel.IsMultistreamingEnabled,
                recordingActionRules, System.Threading.CancellationToken.None);

            // This runs after the profile and low-rule changes, so the enabled recording rules are
            // sent again once the new profiles are in place.
            await RecreateRequiredActionRulesAsync(camera, rvp);

            await cacheRefreshService.RefreshCachesAsync(camera, true);

            // A separate rvp has its own caches, which are refreshed by its serial number.
            if (rvp != camera.Device)
            {
                await cacheRefreshService.RefreshCachesAsync(rvp.SerialNumber, true);
            }
        }
        
        /// <summary>
        /// The high profile is written before the low one. If the first update throws, the second
        /// is not attempted.
        /// </summary>
        private async Task UpdateStreamProfilesAsync(Device device, StreamProfile newHighProfile, StreamProfile newLowProfile)
        {
            await streamProfileService.UpdateStreamProfileAsync(device, newHighProfile, System.Threading.CancellationToken.None);
            await streamProfileService.UpdateStreamProfileAsync(device, newLowProfile, System.Threading.CancellationToken.None);
        }

        private async Task RecreateRequiredActionRulesAsync(Camera camera, Device onDevice)
        {
            var motionActionRules = await recordActionRuleService.GetMotionActionRulesAsync(camera);
            var continuousActionRules = await recordActionRuleService.GetContinuousActionRulesAsync(camera);
            // Only enabled motion and continuous rules are sent; disabled ones are left as they
            // are.
            var recordActionRules = motionActionRules.Concat(continuousActionRules).Where(ar => ar.IsEnabled);

            // With no enabled rules, no update call reaches the device.
            if (recordActionRules.Any() == true)
            {
                await actionRuleService.UpdateActionRulesAsync(
                    onDevice,
                    recordActionRules,
                    System.Threading.CancellationToken.None);
            }
        }

        private async Task<bool> IsTunnelDeviceAsync(Device device)
        {
            var connectionInfo = await connectionInfoCache.GetAsync(device);
            // A device counts as tunneled when its cached connection info has a non-null Tunnel.
            return connectionInfo.Tunnel != null;
        }

    }
}
