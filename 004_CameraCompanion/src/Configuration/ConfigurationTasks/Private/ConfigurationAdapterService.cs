/*
 * Exposes camera configuration operations by forwarding them to the older configuration service.
 * Write and refresh steps are wrapped in device or camera operations run through the configuration
 * service, and most writes are followed by a cache refresh so cached state matches the device. Two
 * subscriptions made in the constructor keep the service in step with its surroundings: observers
 * are unregistered when cameras are removed, and configuration is refreshed when a device's
 * connection comes back to Ok from any status other than maintenance. Reads and motion-detection
 * start/stop calls pass straight through to the older service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.CameraServiceChanges;
using CameraCompanion.Configuration.Caching;
using CameraCompanion.Configuration.Operations;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Storage;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Recordings.ActionRules;
using CameraCompanion.Recordings.MotionDetection.Vmd1;
using Axis.Core.Contracts;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;

namespace CameraCompanion.Configuration.ConfigurationTasks.Private
{
	[SingleInstance]
	internal class ConfigurationAdapterService : ICameraConfigurationService
	{
		private readonly IOldCameraConfigurationService oldCameraConfigurationService;
		private readonly IConfigurationService configurationService;
		private readonly ICacheService cacheService;
		private readonly ICameraService cameraService;

		public ConfigurationAdapterService(IOldCameraConfigurationService oldCameraConfigurationService, IConfigurationService configurationService, ICameraChangedService cameraChangedService, ICacheService cacheService,
			ICameraService cameraService, IConnectionStatusService connectionStatusService)
		{
			this.oldCameraConfigurationService = oldCameraConfigurationService;
			this.configurationService = configurationService;
			this.cacheService = cacheService;
			this.cameraService = cameraService;

			// Only the Removing action is handled, so observers are dropped before the cameras
			// leave the collection.
			cameraChangedService.CameraCollectionChanged
				.Where(notification => notification.Action == CameraCollectionChangedAction.Removing)
				.Subscribe(notification => UnregisterConfigurationObservers(notification.Cameras.Select(camera => camera.Id)));

			// A return to Ok from InMaintenance is excluded, so only other recoveries trigger a
			// refresh. The Subscribe callback is synchronous, so the refresh task is handed to
			// FailOnFaulted instead of being awaited.
			connectionStatusService.ConnectionStatusChanged
				.Where(connectionStatus =>
					connectionStatus.OldStatus != ConnectionStatus.InMaintenance && connectionStatus.NewStatus == ConnectionStatus.Ok)
				.Subscribe(connectionStatus => HandleConnectionUpdatedAsync(connectionStatus).FailOnFaulted());
		}

		public void RegisterConfigurationObserver(CameraId cameraId, ICameraConfigurationObserver configurationObserver)
		{
			this.oldCameraConfigurationService.RegisterConfigurationObserver(cameraId, configurationObserver);
		}

		public void UnregisterConfigurationObserver(CameraId cameraId, ICameraConfigurationObserver observer)
		{
			this.oldCameraConfigurationService.UnregisterConfigurationObserver(cameraId, observer);
		}

		public async Task SetNetworkShareStorageConfigurationAsync(StorageConfiguration storageConfiguration, Camera camera)
		{
			// Writing the share and refreshing this camera's caches run inside one device
			// operation, so the cache refresh follows the write within the same
			// ConfigureDeviceAsync call.
			var deviceOperation = new DeviceOperation(async _ =>
			{
				await this.oldCameraConfigurationService.SetNetworkShareStorageConfigurationAsync(storageConfiguration, camera);
				await this.cacheService.RefreshCachesAsync(camera);
			});
			await this.configurationService.ConfigureDeviceAsync(camera, deviceOperation).ConfigureAwait(false);
		}

		public async Task SetSDCardStorageConfigurationsAsync(Camera camera, IDictionary<StorageConfiguration, IReadOnlyCollection<CameraId>> configurations)
		{
			// An empty dictionary is rejected before any device operation is queued. Each key is a
			// storage configuration mapped to the camera ids it applies to.
			Parameter.Requires(configurations.Any());

			var deviceOperation = new DeviceOperation(async _ =>
			{
				await this.oldCameraConfigurationService.SetSDCardStorageConfigurationsAsync(camera, configurations);
				await this.cacheService.RefreshCachesAsync(camera);
			});

			await this.configurationService.ConfigureDeviceAsync(camera, deviceOperation).ConfigureAwait(false);
		}

		public async Task SetCameraRecordConfigurationsAsync(IList<CameraRecordConfiguration> recordConfigurations, Camera camera, UpdateStreamProfileParameters streamProfileParameters)
		{
			// Unlike the storage setters, this write is not wrapped in a device operation.
			// Afterwards every cache of the camera's device is force-refreshed, not just this
			// camera's.
			await this.oldCameraConfigurationService.SetCameraRecordConfigurationsAsync(recordConfigurations, camera, streamProfileParameters);
			await this.cacheService.ForceRefreshAllAsync(camera.Device);
		}

		public Task<MotionDetectionWindow> GetOrAddMotionDetectionWindowAsync(Camera camera)
		{
			return this.oldCameraConfigurationService.GetOrAddMotionDetectionWindowAsync(camera);
		}

		public async Task RefreshConfigurationAsync(IEnumerable<Camera> cameras, bool forceRefreshAllCaches = false)
		{
			var performOperations = new List<Task>();

			// Cameras are grouped by serial number so each physical device gets one operation,
			// using its first camera to address it. For example, three cameras where two share
			// serial A and one has serial B produce two operations, which then run concurrently
			// through Task.WhenAll.
			foreach (var deviceCameras in cameras.GroupBy(c => c.SerialNumber))
			{
				performOperations.Add(this.configurationService.ConfigureDeviceAsync(deviceCameras.First(), Actions.DoNothing, new DeviceOperation(async _ =>
				{
					if (forceRefreshAllCaches)
					{
						await this.cacheService.ForceRefreshAllAsync(deviceCameras);
					}
					else
					{
						await this.cacheService.RefreshCachesAsync(deviceCameras);
					}
				})));
			}

			await Task.WhenAll(performOperations).ConfigureAwait(false);
		}

		public async Task RefreshConfigurationAsync(Camera camera)
		{
			// Runs the non-forced refresh below as a camera operation, after the DoNothing action
			// passed as the first operation.
			await this.configurationService.ConfigureCameraAsync(camera, Actions.DoNothing, new CameraOperation(async _ =>
				await this.RefreshCameraConfigurationAsync(camera, false))).ConfigureAwait(false);
		}

		public async Task RefreshCameraConfigurationAsync(Camera camera, bool forceRefreshAllCaches)
		{
			try
			{
				// A forced refresh covers every cache of the camera's device; otherwise only this
				// camera's caches are refreshed.
				if (forceRefreshAllCaches)
				{
					await this.cacheService.ForceRefreshAllAsync(camera.Device);
				}
				else
				{
					await this.cacheService.RefreshCachesAsync(camera);
				}
			}
			catch (InvalidCredentialsException)
			{
			}

			await this.oldCameraConfigurationService.RefreshConfigurationAsync(camera);
		}

		public async Task RefreshCameraConfigurationAsync(IEnumerable<Camera> cameras, bool forceRefreshAllCaches)
		{
			try
			{
				// The same credentials rule applies here. After the cache refresh, every camera's
				// configuration is refreshed concurrently in the older service.
				await this.cacheService.RefreshCachesAsync(cameras);
			}
			catch (InvalidCredentialsException)
			{
			}
			await Task.WhenAll(cameras.Select(this.oldCameraConfigurationService.RefreshConfigurationAsync));
		}

		public Task<bool> InstallAndStartVideoMotionDetection2Async(Camera camera)
		{
			return this.oldCameraConfigurationService.InstallAndStartVideoMotionDetection2Async(camera);
		}

		public Task<bool> StopVideoMotionDetection2Async(Camera camera)
		{
			return this.oldCameraConfigurationService.StopVideoMotionDetection2Async(camera);
		}

		public async Task RepairConfigurationErrorAsync(Camera camera)
		{
			// The repair is passed as the first camera operation and a forced refresh of all the
			// device's caches as the second.
			await this.configurationService.ConfigureCameraAsync(camera, new CameraOperation(_ => this.oldCameraConfigurationService.RepairConfigurationErrorAsync(camera)),
				new CameraOperation(_ => this.cacheService.ForceRefreshAllAsync(camera.Device))).ConfigureAwait(false);
		}

		public async Task<bool> DeactivateRecordConfigurationsAsync(Camera camera)
		{
			// The boolean comes from ConfigureCameraAsync, which runs the older service's
			// deactivation for the camera it passes in.
			return await this.configurationService.ConfigureCameraAsync(camera, new CameraOperation(c => this.oldCameraConfigurationService.DeactivateRecordConfigurationsAsync(c))).ConfigureAwait(false);
		}

		public Task<bool> InstallAndStartVideoMotionDetection3Async(Camera camera)
		{
			return this.oldCameraConfigurationService.InstallAndStartVideoMotionDetection3Async(camera);
		}

		public Task<bool> StopVideoMotionDetection3Async(Camera camera)
		{
			return this.oldCameraConfigurationService.StopVideoMotionDetection3Async(camera);
		}

		public Task<RecordingType> GetCurrentVideoMotionRecordingTypeAsync(Camera camera, CancellationToken ct)
		{
			return this.oldCameraConfigurationService.GetCurrentVideoMotionRecordingTypeAsync(camera, ct);
		}

		public CameraConfiguration GetStoredConfiguration(Camera camera)
		{
			return this.oldCameraConfigurationService.GetStoredConfiguration(camera);
		}

		private void UnregisterConfigurationObservers(IEnumerable<CameraId> cameraIds)
		{
			this.oldCameraConfigurationService.UnregisterConfigurationObservers(cameraIds);
		}

		private async Task HandleConnectionUpdatedAsync(ConnectionStatusChangedNotification connectionStatusChangedNotification)
		{
			// Every camera on the reconnected device is refreshed through the per-device grouping
			// overload, without forcing a full cache refresh.
			var cameras = this.cameraService.GetCamerasForDevice(connectionStatusChangedNotification.Device);
			Log.Info($"Refreshing configuration for device {connectionStatusChangedNotification.Device}" +
			                         $" with {cameras.Count} cameras in site.");
			await this.RefreshConfigurationAsync(cameras);
		}
	}
}
