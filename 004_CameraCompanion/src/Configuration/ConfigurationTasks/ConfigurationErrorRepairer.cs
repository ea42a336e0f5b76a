/*
 * Repairs a camera's recording setup through a fixed sequence of steps. It first repairs the
 * gateway configuration. It then creates any missing default stream profiles and creates or
 * corrects the continuous and motion recording action rules. After that it updates recording
 * groups and refreshes caches. The recording device comes from
 * recordedVideoProviderService.GetDevice. When its serial number differs from the camera's,
 * profiles are made on both devices and that device's caches are refreshed too. When they match,
 * only the camera's own non-stream-storage profiles are built. Any VapixException raised inside
 * the sequence, including the one from GetStorageId, stops the remaining steps and is only logged.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Logging;
using Axis.Vapix;
using Axis.Vapix.ActionRules;
using CameraCompanion.Cameras;
using CameraCompanion.Configuration.Caching;
using CameraCompanion.Devices;
using CameraCompanion.Devices.ActionRules;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.NonCameraDevices;
using CameraCompanion.Recordings;
using CameraCompanion.Recordings.ActionRules;
using CameraCompanion.Recordings.RecordedVideoProvider;
using CameraCompanion.Recordings.RecordingGroups;
using Axis.Vapix.ActionRules.Actions.V1;
using Axis.Vapix.ActionRules.Actions.V2;

namespace CameraCompanion.Configuration.ConfigurationTasks
{
	/// <summary>
	/// Implements IConfigurationErrorRepairer. It coordinates many services and caches injected
	/// through the constructor and keeps no state of its own beyond them.
	/// </summary>
	internal class ConfigurationErrorRepairer : IConfigurationErrorRepairer
	{
		private readonly IRecordActionRuleNameBuilder recordActionRuleNameBuilder;
		private readonly IStreamProfileService streamProfileService;
		private readonly IActionRuleService actionRuleService;
		private readonly IDefaultStreamProfileService defaultStreamProfileService;
		private readonly IToVapixDeviceConverter toVapixDeviceConverter;
		private readonly IConfigurationErrorValidator configurationErrorValidator;
		private readonly IDefaultRecordConfigurationService defaultRecordConfigurationService;
		private readonly IRecordActionRuleBuilder recordActionRuleBuilder;
		private readonly IStreamProfileBuilderService streamProfileBuilderService;
		private readonly INvrMissingGatewayConfigurationRepairer nvrMissingGatewayConfigurationRepairer;
		private readonly INonCamerasCacheRefresher nonCamerasCacheRefresher;
		private readonly IDeviceConnectionInfoCache deviceConnectionInfoCache;
		private readonly IRecordedVideoProviderService recordedVideoProviderService;
		private readonly ICacheRefreshService cacheRefreshService;
		private readonly ICameraService cameraService;
		private readonly IRecordingGroupService recordingGroupService;
		private readonly IProductTypeService productTypeService;
		private readonly IDeviceInfoCache deviceInfoCache;
		private readonly IDeviceCapabilitiesCache deviceCapabilitiesCache;

        public ConfigurationErrorRepairer(IRecordActionRuleNameBuilder recordActionRuleNameBuilder, IStreamProfileService streamProfileService, IActionRuleService actionRuleService, IDefaultStreamProfileService defaultStreamProfileService, IToVapixDeviceConverter toVapixDeviceConverter, IConfigurationErrorValidator configurationErrorValidator, IDefaultRecordConfigurationService defaultRecordConfigurationService, IRecordActionRuleBuilder recordActionRuleBuilder, IStreamProfileBuilderService streamProfileBuilderService, INvrMissingGatewayConfigurationRepairer nvrMissingGatewayConfigurationRepairer, INonCamerasCacheRefresher nonCamerasCacheRefresher, IDeviceConnectionInfoCache deviceConnectionInfoCache, IRecordedVideoProviderService recordedVideoProviderService, ICacheRefreshService cacheRefreshService, ICameraService cameraService, IRecordingGroupService recordingGroupService, IProductTypeService productTypeService, IDeviceInfoCache deviceInfoCache, IDeviceCapabilitiesCache deviceCapabilitiesCache)
        {
            this.recordActionRuleNameBuilder = recordActionRuleNameBuilder;
            this.streamProfileService = streamProfileService;
            this.actionRuleService = actionRuleService;
            this.defaultStreamProfileService = defaultStreamProfileService;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
            this.configurationErrorValidator = configurationErrorValidator;
            this.defaultRecordConfigurationService = defaultRecordConfigurationService;
            this.recordActionRuleBuilder = recordActionRuleBuilder;
            this.streamProfileBuilderService = streamProfileBuilderService;
            this.nvrMissingGatewayConfigurationRepairer = nvrMissingGatewayConfigurationRepairer;
            this.nonCamerasCacheRefresher = nonCamerasCacheRefresher;
            this.deviceConnectionInfoCache = deviceConnectionInfoCache;
            this.recordedVideoProviderService = recordedVideoProviderService;
            this.cacheRefreshService = cacheRefreshService;
            this.cameraService = cameraService;
            this.recordingGroupService = recordingGroupService;
            this.productTypeService = productTypeService;
            this.deviceInfoCache = deviceInfoCache;
            this.deviceCapabilitiesCache = deviceCapabilitiesCache;
        }

        /// <summary>
        /// Runs the repair steps in order for one camera. Gateway repair comes first so the later
        /// device calls can use the repaired route. Caches are refreshed last so they reflect every
        /// change.
        /// </summary>
        public async Task RepairConfigurationErrorAsync(Camera camera, CancellationToken ct)
		{
			// The conversion sits outside the try block, so its failures reach the caller instead
			// of being logged here.
			var vapixCamera = await toVapixDeviceConverter.ToVapixCameraAsync(camera).ConfigureAwait(false);

			Log.Info($"Repairing configuration error on camera {vapixCamera}");

			try
			{
				await RepairGatewayConfigurationAsync(camera, ct).ConfigureAwait(false);

				// Gets the device that holds this camera's recordings. A serial number different
				// from the camera's is taken throughout as the stream-storage case.
				var rvp = recordedVideoProviderService.GetDevice(camera.SerialNumber);

				if (rvp.SerialNumber != camera.SerialNumber)
				{
					// Missing profiles are created on the camera device and on the recording
					// device in turn, with the same camera and view flag.
					await RepairStreamStorageStreamProfilesAsync(camera.Device, camera, vapixCamera.IsMultipleViewDevice, ct).ConfigureAwait(false);
					await RepairStreamStorageStreamProfilesAsync(rvp, camera, vapixCamera.IsMultipleViewDevice, ct).ConfigureAwait(false);
				}
				else
				{
					await RepairNonStreamStorageStreamProfilesAsync(vapixCamera, ct).ConfigureAwait(false);
				}

				// Only rules on the recording device that relate to this camera are listed. The
				// same list feeds rule repair and recording group repair, so rules created during
				// this call are not in it.
				var actionRules = await actionRuleService.ListAllRecordingActionRulesOnDeviceAsync(rvp, camera.SerialNumber, ct).ConfigureAwait(false);

				// With no recording rules at all, none are created here; only existing setups get
				// repaired.
				if (actionRules.Any())
				{
					// Capabilities are looked up by the camera's serial number, not the recording
					// device's.
					var deviceCapabilities = await deviceCapabilitiesCache.GetDeviceCapabilitiesAsync(camera.SerialNumber);
					// Continuous and motion rules are handled separately, and both read the same
					// snapshot of rules.
					await RepairContinuousActionRuleAsync(vapixCamera, deviceCapabilities, actionRules, rvp, ct).ConfigureAwait(false);
					await RepairMotionActionRuleAsync(vapixCamera, deviceCapabilities, actionRules, rvp, ct).ConfigureAwait(false);
				}

				// Recording groups and the second cache refresh apply only when recordings live on
				// a separate device.
				if (rvp.SerialNumber != camera.SerialNumber)
				{
					await RepairRecordingGroupsAsync(rvp, camera, actionRules, ct).ConfigureAwait(false);
					await cacheRefreshService.RefreshCachesAsync(rvp.SerialNumber, true).ConfigureAwait(false);
				}

				await cacheRefreshService.RefreshCachesAsync(camera, true).ConfigureAwait(false);

				Log.Info($"Configuration error repaired for {vapixCamera}");
			}
			catch (Axis.Vapix.VapixException ex)
			{
				Log.Warn($"Failed to repair configuration error for camera {vapixCamera}, {ex}");
			}
		}

		/// <summary>
		/// Builds the default non-stream-storage profiles that are missing for the camera and
		/// creates them on the camera's own device. Nothing is written when the builder returns an
		/// empty set.
		/// </summary>
		private async Task RepairNonStreamStorageStreamProfilesAsync(VapixCamera vapixCamera, CancellationToken ct)
		{
			var builtDefaultNonStreamStorageProfiles = await streamProfileBuilderService.BuildMissingDefaultNonStreamStorageStreamProfilesAsync(new List<VapixCamera> { vapixCamera }, ct);

			if (builtDefaultNonStreamStorageProfiles.Any())
			{
				Log.Info($"Repairing stream profiles for {vapixCamera.Device}.");
				await streamProfileService.CreateStreamProfilesAsync(vapixCamera.Device, vapixCamera.IsMultipleViewDevice, builtDefaultNonStreamStorageProfiles, ct);
			}
		}

		/// <summary>
		/// Looks up product types for both the target device and the camera and builds the missing
		/// stream-storage profiles from them. It creates those profiles only on onDevice, and
		/// writes nothing when none are missing.
		/// </summary>
		private async Task RepairStreamStorageStreamProfilesAsync(Device onDevice, Camera camera, bool isMultipleViewDevice, CancellationToken ct)
		{
			var onDeviceProductType = await productTypeService.GetAsync(onDevice.SerialNumber);
			var cameraProductType = await productTypeService.GetAsync(camera.SerialNumber);
			var parameters = new StreamProfileParameters(onDevice, onDeviceProductType, camera, cameraProductType);
			var builtDefaultStreamStorageProfiles = await streamProfileBuilderService.BuildMissingDefaultStreamStorageStreamProfilesAsync(parameters, ct);

			if (builtDefaultStreamStorageProfiles.Any())
			{
				Log.Info($"Repairing stream profiles for {camera} on {onDevice}.");
				await streamProfileService.CreateStreamProfilesAsync(onDevice, isMultipleViewDevice, builtDefaultStreamStorageProfiles, ct);
			}
		}

		/// <summary>
		/// Asks the NVR repairer to restore a missing gateway. Only when it reports a repair, and
		/// the camera's connection info has a tunnel, is the tunnel device's non-camera cache
		/// refreshed.
		/// </summary>
		private async Task RepairGatewayConfigurationAsync(Camera camera, CancellationToken ct)
		{
			var repairedGateway = await nvrMissingGatewayConfigurationRepairer.RepairMissingGatewayConfigurationAsync(camera, ct);

			if (repairedGateway)
			{
				var deviceConnectionInfo = await deviceConnectionInfoCache.GetAsync(camera.SerialNumber);
				if (deviceConnectionInfo.Tunnel != null)
				{
					// The refresh task is not awaited, so the repair continues without waiting for
					// it.
					nonCamerasCacheRefresher.RefreshAsync(deviceConnectionInfo.Tunnel.SerialNumber).FailOnFaulted();
				}
			}
		}

		/// <summary>
		/// Ensures the continuous rule exists and points at a valid stream profile. A missing rule
		/// is created from defaults with low quality. An existing rule whose profile is not one of
		/// the two default names is rewritten to the default low profile.
		/// </summary>
		private async Task RepairContinuousActionRuleAsync(VapixCamera vapixCamera, DeviceCapabilities deviceCapabilities, IReadOnlyList<ActionRule> actionRules, Device rvp, CancellationToken ct)
		{
			var continuousActionRuleName = recordActionRuleNameBuilder.GetContinuousActionRuleName(vapixCamera);
			// Matches by exact rule name from the name builder. Only the first rule with that name
			// is used.
			var continuous = actionRules.FirstOrDefault(rule => rule.Name.Equals(continuousActionRuleName));

			if (continuous == null)
			{
				Log.Info($"Creating continuous action rule for camera {vapixCamera} on {rvp}");

				// Must run before creation because the new rule reuses the storage of an existing
				// sibling rule. If none is found, GetStorageId throws and the outer handler stops
				// the repair.
				var storageId = GetStorageId(actionRules, vapixCamera);

				if (rvp.SerialNumber != vapixCamera.Device.SerialNumber)
				{
					//This is a nvr
					var camera = cameraService.TryGetCamera(vapixCamera.Device.SerialNumber, (uint)vapixCamera.VideoSourceIndex);

					if (camera == null)
					{
						Log.Warn($"Failed to get camera {vapixCamera.Device.SerialNumber} from site when repairing action rule.");
						return;
					}

					await defaultRecordConfigurationService.SetDefaultStreamStorageConfigurationAsync(rvp, camera, deviceCapabilities, storageId,
						false, StreamProfileQuality.Low, RecordingMode.Continuous, vapixCamera.IsMultiplePortDevice, vapixCamera.IsMultipleViewDevice, ct);
					return;
				}

				// When the recording device is the camera itself, the plain continuous default is
				// applied on the camera.
				await defaultRecordConfigurationService.SetDefaultContinuousConfigurationAsync(vapixCamera, deviceCapabilities, storageId, false, ct);
				return;
			}

			if (!await configurationErrorValidator.IsUsingValidStreamProfileAsync(vapixCamera, continuous))
			{
				Log.Info($"Repairing continuous action rule for camera {vapixCamera} on {rvp}");

				var profileName = await defaultStreamProfileService.GetDefaultLowProfileNameAsync(vapixCamera);
				var repairedActionRule = recordActionRuleBuilder.UpdateActionRuleWithStreamProfile(vapixCamera, continuous, profileName);

				// The builder may return null. In that case no update is sent and the rule stays
				// as it was.
				if (repairedActionRule != null)
					await actionRuleService.UpdateActionRulesAsync(rvp, new[] { repairedActionRule }, ct);
			}
		}

		/// <summary>
		/// Mirrors the continuous repair but for the motion rule. It uses high quality and Motion
		/// mode for stream storage and the default high profile name when correcting an existing
		/// rule.
		/// </summary>
		private async Task RepairMotionActionRuleAsync(VapixCamera vapixCamera, DeviceCapabilities deviceCapabilities, IReadOnlyList<ActionRule> actionRules, Device rvp, CancellationToken ct)
		{
			var motionActionRuleName = recordActionRuleNameBuilder.GetMotionActionRuleName(vapixCamera);
			var motion = actionRules.FirstOrDefault(rule => rule.Name.Equals(motionActionRuleName));

			if (motion == null)
			{
				Log.Info($"Creating motion action rule for camera {vapixCamera}");

				var storageId = GetStorageId(actionRules, vapixCamera);

				if (rvp.SerialNumber != vapixCamera.Device.SerialNumber)
				{
					//This is a nvr
					var camera = cameraService.TryGetCamera(vapixCamera.Device.SerialNumber, (uint)vapixCamera.VideoSourceIndex);

					if (camera == null)
					{
						Log.Warn($"Failed to get camera {vapixCamera.Device.SerialNumber} from site when repairing action rule.");
						return;
					}

					await defaultRecordConfigurationService.SetDefaultStreamStorageConfigurationAsync(rvp, camera, deviceCapabilities, storageId,
						false, StreamProfileQuality.High, RecordingMode.Motion, vapixCamera.IsMultiplePortDevice, vapixCamera.IsMultipleViewDevice, ct);
					return;
				}

				await defaultRecordConfigurationService.SetDefaultMotionConfigurationAsync(vapixCamera, deviceCapabilities, storageId, false, ct);
				return;
			}

			if (!await configurationErrorValidator.IsUsingValidStreamProfileAsync(vapixCamera, motion))
			{
				Log.Info($"Repairing motion action rule for camera {vapixCamera}");

				var profileName = await defaultStreamProfileService.GetDefaultHighProfileNameAsync(vapixCamera);
				var repairedActionRule = recordActionRuleBuilder.UpdateActionRuleWithStreamProfile(vapixCamera, motion, profileName);

				if (repairedActionRule != null)
					await actionRuleService.UpdateActionRulesAsync(rvp, new [] { repairedActionRule }, ct);
			}
		}

	    /// <summary>
	    /// Reuses the storage of the first rule named as this camera's continuous, motion or low
	    /// rule. V1 and V2 local-storage actions give their own StorageId. A recording-group action
	    /// always maps to the fixed "HDD_DISK". No matching rule, or an action of any other type,
	    /// throws VapixException.
	    /// </summary>
	    private string GetStorageId(IEnumerable<ActionRule> actionRules, VapixCamera camera)
	    {
	        var ruleNames = new List<string> {
	            recordActionRuleNameBuilder.GetContinuousActionRuleName(camera),
	            recordActionRuleNameBuilder.GetMotionActionRuleName(camera),
                recordActionRuleNameBuilder.GetLowActionRuleName(camera) };

	        var recordingRule = actionRules.FirstOrDefault(rule => ruleNames.Contains(rule.Name));

            switch(recordingRule?.Action)
            {
                // A null action, including the case where no rule matched, falls through to the
                // throw below.
                case null: 
                    break;
                case RecordToLocalStorage v1:
                    return v1.StorageId;
                case RecordToLocalStorageUnlimited v2:
                    return v2.StorageId;
                case RecordWithRecordingGroup v2Group:
                    return "HDD_DISK";
            }

            throw new VapixException("Could not locate the correct storage ID");
	    }

	    /// <summary>
	    /// Rebuilds recording groups on onDevice only when at least one listed rule records through
	    /// a recording group. Port and view flags come from the cached device info.
	    /// </summary>
	    private async Task RepairRecordingGroupsAsync(Device onDevice, Camera camera, IEnumerable<ActionRule> actionRules, CancellationToken ct)
	    {
	        if (actionRules.Any(ar => ar.Action is RecordWithRecordingGroup))
	        {
	            var deviceInfo = await deviceInfoCache.GetDeviceInfoAsync(camera.Device);
	            await recordingGroupService.AddOrUpdateRecordingGroupsAsync(onDevice, camera, null, deviceInfo.IsMultiplePortDevice, deviceInfo.IsMultipleViewDevice, ct);
	        }
	        
        }
	}
}
