/*
 * Works out recording storage for setup-wizard cameras and applies it through storage selector
 * plugins run in priority order. DetermineAndSetupStorageAsync first checks every camera
 * concurrently. If each one already has scheduled recording and no companion-recorder share, all
 * cameras are marked as already installed and no selector runs. Otherwise each selector is
 * initialized once with the suggested password. Cameras are then grouped by serial number and each
 * device is handled concurrently: its recording action rules and disks are fetched once, and
 * selectors run over the cameras still unconfigured. NVR, VAPIX and disk exceptions are logged per
 * device, and its cameras are returned with whatever storage the earlier selectors set.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix;
using Axis.Vapix.Disks;
using Axis.Vapix.Param;
using CameraCompanion.Configuration.Caching;
using CameraCompanion.Devices.ActionRules;
using CameraCompanion.Devices.Storage.Disks;
using CameraCompanion.Devices.Storage.NetworkStorage;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Exceptions;
using NvrException = CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Exceptions.NvrException;
using CameraCompanion.Recordings.Schedules;
using CameraCompanion.SetupWizard;
using CameraCompanion.Wrappers.Vapix.Disks;
using CameraCompanion.Wrappers.Vapix.Param;

namespace CameraCompanion.Devices.Storage.Private
{
	internal class StorageSetupService : IStorageSetupService
	{
		private readonly IActionRuleService actionRuleService;
		private readonly IDiskClientWrapper diskClientWrapper;
		private readonly IScheduledRecordingService scheduledRecordingService;
		private readonly IEnumerable<IStorageSelectorPlugin> storageSelectors;
		private readonly IDeviceParameterParser<NetworkShareInfo> deviceParameterParser;
		private readonly IParamClientWrapper paramClientWrapper;
		private readonly INvrIdentifier nvrIdentifier;

		public StorageSetupService(IActionRuleService actionRuleService,
			IDiskClientWrapper diskClientWrapper,
			IEnumerable<IStorageSelectorPlugin> storageSelectors,
			IScheduledRecordingService scheduledRecordingService,
			IDeviceParameterParser<NetworkShareInfo> deviceParameterParser,
			IParamClientWrapper paramClientWrapper,
			INvrIdentifier nvrIdentifier)
		{
			this.actionRuleService = actionRuleService;
			this.diskClientWrapper = diskClientWrapper;
			this.scheduledRecordingService = scheduledRecordingService;
			this.deviceParameterParser = deviceParameterParser;
			this.paramClientWrapper = paramClientWrapper;
			this.nvrIdentifier = nvrIdentifier;
			// OrderBy is deferred, so the ascending sort by Priority is redone on each
			// enumeration. Lower Priority values run first in both initialization and per-device
			// setup.
			this.storageSelectors = storageSelectors.OrderBy(s => s.Priority);
		}

		public async Task<IEnumerable<WizardCamera>> DetermineAndSetupStorageAsync(IEnumerable<WizardCamera> allCameras, string suggestedPassword, CancellationToken ct)
		{
			Parameter.RequiresNotNull(allCameras);

			Log.Info("Start retrieving storage information from the devices");

			// Enumerable.All is true for an empty sequence, so an empty camera list returns here
			// without initializing any selector.
			if (await AllCamerasHaveNonNvrStorageConfiguredAsync(allCameras, ct))
			{
				foreach (var camera in allCameras)
				{
					camera.StorageInformation = new AlreadyInstalledStorageInformation();
				}

				return allCameras;
			}

			foreach (var selector in storageSelectors)
			{
				await selector.InitializeAsync(suggestedPassword, ct);
			}

			// Cameras that share a serial number sit on one physical device, so grouping lets them
			// share a single action-rule query and a single disk query.
			var tasks = allCameras.GroupBy(c => c.SerialNumber)
				.Select(camerasOnDevice => SetCameraStorageSetupAsync(camerasOnDevice.ToList(), ct))
				.ToList();

			await Task.WhenAll(tasks);

			Log.Info("Finished retrieving storage information from the devices");

			// Every task has finished at this point, so Result does not block. The output is
			// ordered by device group, not by the input order.
			return tasks.SelectMany(task => task.Result);
		}

		private async Task<IEnumerable<WizardCamera>> SetCameraStorageSetupAsync(IReadOnlyCollection<WizardCamera> camerasOnDevice, CancellationToken ct)
		{
			// GroupBy never yields an empty group, so First is safe. The first camera stands in
			// for the whole device in the device queries.
			var device = camerasOnDevice.First();

			try
			{
				var actionRules = await ListAllRecordingActionRulesOnDeviceAsync(device, ct);
				var disks = await RetrieveDisksAsync(device, ct);

				foreach (var selector in storageSelectors)
				{
					// Only cameras still unconfigured are passed on. The Where is lazy and is
					// evaluated by the selector. The rules and disks are copied into new lists for
					// each selector.
					await selector.SetStorageInformationAsync(camerasOnDevice.Where(IsUnconfiguredStorageInformation), actionRules.ToList(), disks.ToList(), ct);

					// Stops once every camera on the device has storage. If the selectors run out
					// first, the remaining cameras stay unconfigured.
					if (!camerasOnDevice.Any(IsUnconfiguredStorageInformation))
					{
						return camerasOnDevice;
					}
				}
			}
			catch (NvrException e)
			{
				Log.Warn(@"Storage could not be set for {0} : {1}", device, e);
			}
			catch (VapixException e)
			{
				Log.Warn(@"Storage could not be set for {0} : {1}", device, e);
			}
			catch (DeviceDiskException e)
			{
				Log.Warn(@"Storage could not be set for {0} : {1}", device, e);
			}

			return camerasOnDevice;
		}

		private async Task<IList<Disk>> RetrieveDisksAsync(WizardCamera wizardCamera, CancellationToken ct)
		{
			// Without local storage support the device is not queried. An empty disk list is
			// returned, just as ListAllRecordingActionRulesOnDeviceAsync returns no rules.
			if (!wizardCamera.DeviceCapabilities.HasLocalStorageSupport)
			{
				return new List<Disk>();
			}

			return await diskClientWrapper.GetConfigurableDisksAsync(wizardCamera.ToDevice(), ct);
		}

		private async Task<IReadOnlyCollection<Axis.Vapix.ActionRules.ActionRule>> ListAllRecordingActionRulesOnDeviceAsync(WizardCamera device, CancellationToken ct)
		{
			if (!device.DeviceCapabilities.HasLocalStorageSupport)
			{
				return new List<Axis.Vapix.ActionRules.ActionRule>();
			}

			return await actionRuleService.ListAllRecordingActionRulesOnDeviceAsync(device.ToDevice(), device.SerialNumber, ct);
		}

		private static bool IsUnconfiguredStorageInformation(WizardCamera camera)
		{
			return camera.StorageInformation is UnconfiguredStorageInformation;
		}

		private async Task<bool> AllCamerasHaveNonNvrStorageConfiguredAsync(IEnumerable<WizardCamera> cameras, CancellationToken ct)
		{
			// Two checks are queued per camera and all of them must pass. For example, 2 cameras
			// give 4 tasks, and a single false makes the result false.
			var tasks = new List<Task<bool>>();
			foreach (var camera in cameras)
			{
				tasks.Add(HasStorageConfiguredAsync(camera, ct));
				tasks.Add(CameraDoesNotHaveNvrAsStorageAsync(camera.ToDevice(), ct));
			}

			await Task.WhenAll(tasks);

			return tasks.All(task => task.Result);
		}

		private async Task<bool> HasStorageConfiguredAsync(WizardCamera wizardCamera, CancellationToken ct)
		{
			try
			{
				var actionRules = await actionRuleService.ListAllRecordingActionRulesOnDeviceAsync(wizardCamera.ToDevice(), wizardCamera.SerialNumber, ct);

				var scheduledRecordConfigurations = await scheduledRecordingService.ParseToRecordConfigurationsAsync(
					wizardCamera.SerialNumber,
					actionRules,
					wizardCamera.VideoSourceIndex,
					wizardCamera.IsMultiplePortDevice,
					wizardCamera.IsMultipleViewDevice);

				return scheduledRecordConfigurations.Any();
			}
			catch (VapixException e)
			{
				Log.Warn($"Unable to get action rules for camera {wizardCamera.SerialNumber}. {e}.");
				// A failed query counts as not configured, which sends the whole run down the
				// selector path.
				return false;
			}
		}

		private async Task<bool> CameraDoesNotHaveNvrAsStorageAsync(Device device, CancellationToken ct)
		{
			NameValueCollection parameters;
			try
			{
				parameters = await paramClientWrapper.GetParametersAsync(device, UserGroup.Operator, deviceParameterParser.RequestParameters.ToList(), ct);
			}
			catch (VapixException e)
			{
				Log.Warn($"Unable to get network share information from camera {device.SerialNumber}. {e}.");
				return false;
			}

			var networkShareInfo = deviceParameterParser.ParseValue(parameters);
			// When no share information is parsed, the camera counts as not using the companion
			// recorder.
			return networkShareInfo == null || !nvrIdentifier.IsCompanionRecorderSharePath(networkShareInfo.Path, device.SerialNumber);
		}
	}
}
