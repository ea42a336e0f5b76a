/*
 * Starts a restart for a serial number and returns without waiting for the work to finish. Devices
 * of product type PritaRo take an NVR-aware path; all others go straight to the blocking
 * maintenance operation service with the restart operation. On the NVR path, the NVR gets one
 * maintenance run and each affected device gets its own. All of these runs share one synchronize
 * operation and two Lazy tasks, so recordings are stopped once and the NVR is restarted once. Each
 * affected device then waits for the restart, waits for its own connection and starts recording
 * again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CameraCompanion.Configuration.ConfigurationTasks;
using CameraCompanion.Configuration.Operations;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Nvr.Configuration;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;
using CameraCompanion.Properties;
using Axis.Core.Contracts;
using Axis.Core.Logging;

namespace CameraCompanion.Devices.Restart.Private
{
	class RestartService : IRestartService
	{
		private readonly IDeviceFactory deviceFactory;
		private readonly IProductTypeService productTypeService;
		private readonly INvrRelatedDevicesCacheService nvrRelatedDevicesCacheService;
		private readonly IBlockingConfigurationOperationService maintenanceOperationService;
		private readonly IRestartDeviceOperation restartDeviceOperation;
		private readonly IRecordingController recordingController;
		private readonly IConnectionStatusService connectionStatusService;
		private readonly Func<Func<Task>, string, IWaitOperation> waitOperationProvider;
		private readonly Func<IEnumerable<string>, ISynchronizeOperation> synchronizeOperationProvider;
		private readonly ISynchronizedConfigurationService synchronizedConfigurationService;

		public RestartService(IDeviceFactory deviceFactory,
							IProductTypeService productTypeService,
							INvrRelatedDevicesCacheService nvrRelatedDevicesCacheService,
							IBlockingConfigurationOperationService maintenanceOperationService,
							IRestartDeviceOperation restartDeviceOperation,
							IRecordingController recordingController,
							IConnectionStatusService connectionStatusService,
							Func<Func<Task>, string, IWaitOperation> waitOperationProvider,
							Func<IEnumerable<string>, ISynchronizeOperation> synchronizeOperationProvider,
							ISynchronizedConfigurationService synchronizedConfigurationService)
		{
			this.deviceFactory = deviceFactory;
			this.productTypeService = productTypeService;
			this.nvrRelatedDevicesCacheService = nvrRelatedDevicesCacheService;
			this.maintenanceOperationService = maintenanceOperationService;
			this.restartDeviceOperation = restartDeviceOperation;
			this.recordingController = recordingController;
			this.connectionStatusService = connectionStatusService;
			this.waitOperationProvider = waitOperationProvider;
			this.synchronizeOperationProvider = synchronizeOperationProvider;
			this.synchronizedConfigurationService = synchronizedConfigurationService;
		}

		/// <summary>
		/// The returned task completes once the product type is known and the operations have been
		/// launched, not when the restart is done. Faults in the launched work are handed to
		/// FailOnFaulted rather than to this task.
		/// </summary>
		public Task RestartAsync(string serialNumber)
		{
			serialNumber.RequiresNotNullOrWhiteSpace();

			return Task.Run(async () =>
			{
				Log.Info($"Restart {serialNumber}.");

				var productType = await this.productTypeService.GetAsync(serialNumber);
				if (productType == ProductType.PritaRo)
				{
					this.RestartNvrAsync(serialNumber).FailOnFaulted();
				}
				else
				{
					this.maintenanceOperationService.RunMaintenanceOperationsAsync(serialNumber, this.restartDeviceOperation).FailOnFaulted();
				}
			});
		}

		private async Task RestartNvrAsync(string serialNumber)
		{
			var affectedDevices = await this.nvrRelatedDevicesCacheService.GetAffectedDevicesAsync(serialNumber);
			var toggleRecordingDevices =
				await this.nvrRelatedDevicesCacheService.FilterDevicesWithShareOnNvrAsync(affectedDevices, serialNumber);

			// The synchronize operation covers the affected devices plus the NVR itself. For
			// example, affected A and B on NVR N give [A, B, N].
			var devicesSerials = affectedDevices.Select(d => d.SerialNumber).ToList();
			devicesSerials.Add(serialNumber);
			var synchronizeOperation = this.synchronizeOperationProvider(devicesSerials);

			Log.Info($"Restart {serialNumber}. Affected devices: {string.Join(", ", affectedDevices)}. Restart recordings: {string.Join(", ", toggleRecordingDevices)}.");

			// With the default Lazy mode, each factory runs at most once, on the first access to
			// Value from any run, and every other run awaits that same task. The restart is
			// triggered by the NVR's own second operation, while the affected-device runs only
			// wait on it.
			var lazyRestartTask = new Lazy<Task>(() => this.CreateRestartOperationAsync(serialNumber));
			var lazyStopRecordings = new Lazy<Task>(() => this.synchronizedConfigurationService.StopRecordingsAsync(toggleRecordingDevices));

			// Each affected-device run is started fire-and-forget on the thread pool before the
			// NVR's own run is queued, so the order among these runs is not fixed.
			foreach (var affectedDevice in affectedDevices)
			{
				this.ExecuteMaintenanceOperationOnAffectedDevice(
					affectedDevice,
					serialNumber,
					synchronizeOperation,
					lazyStopRecordings,
					lazyRestartTask);
			}

			// The NVR run synchronizes, waits until recordings on the devices sharing the NVR have
			// stopped, and only then forces the restart task.
			var lazyOperations = new List<IDeviceOperation>
			{
				new DeviceOperation(
					async device =>
					{
						await synchronizeOperation.RunAsync(device);
						await this.waitOperationProvider(() => lazyStopRecordings.Value, "").RunAsync(device);
					},
					synchronizeOperation.Description),
				new DeviceOperation(
					_ => lazyRestartTask.Value,
					Resources.ConfigurationProgress_NvrRestart)
			};

			this.maintenanceOperationService.RunMaintenanceOperationsAsync(serialNumber, lazyOperations.ToArray()).FailOnFaulted();
		}

		/// <summary>
		/// Builds the affected device's ordered sequence on a pool thread: synchronize and wait for
		/// recordings to stop, wait for the shared NVR restart, wait for the device's connectivity,
		/// and then start recording.
		/// </summary>
		private void ExecuteMaintenanceOperationOnAffectedDevice(
			Device affectedDevice,
			string serialNumber,
			ISynchronizeOperation synchronizeOperation,
			Lazy<Task> lazyStopRecordings,
			Lazy<Task> lazyRestartTask)
		{
			Task.Run(async () =>
			{
				var operations = new List<IDeviceOperation>();

				// The status is read before any operation in the sequence runs. It is later passed
				// to the connectivity wait.
				var connectionStatus = this.connectionStatusService.GetStatus(affectedDevice.SerialNumber);
				var hasDeviceShareOnNvr = await this.nvrRelatedDevicesCacheService.HasDeviceShareOnNvrAsync(affectedDevice, serialNumber);
				Log.Info($"{affectedDevice} has {(hasDeviceShareOnNvr ? "share" : "no share")} on {serialNumber}.");

				operations.Add(new DeviceOperation(
					async device =>
					{
						await synchronizeOperation.RunAsync(device);
						await lazyStopRecordings.Value;
					},
					synchronizeOperation.Description));
				operations.Add(this.waitOperationProvider(() => lazyRestartTask.Value, Resources.ConfigurationProgress_NvrRestart));
				operations.Add(new DeviceOperation(
					_ => this.synchronizedConfigurationService.WaitForDeviceConnectionAsync(affectedDevice, connectionStatus),
					Resources.ConfigurationProgress_WaitingForDeviceConnectivity));
				// Recording start is queued for every affected device, not only for those returned
				// by FilterDevicesWithShareOnNvrAsync.
				operations.Add(new DeviceOperation(_ => this.recordingController.StartRecordingAsync(affectedDevice), ""));

				await this.maintenanceOperationService.RunMaintenanceOperationsAsync(affectedDevice.SerialNumber, Actions.DoNothing, operations.ToArray());
			}).FailOnFaulted();
		}

		/// <summary>
		/// Creates a new device object from the serial number on each call. Through the Lazy, this
		/// runs once per NVR restart.
		/// </summary>
		private Task CreateRestartOperationAsync(string serialNumber)
		{
			var device = this.deviceFactory.Create(serialNumber);
			return this.restartDeviceOperation.RunAsync(device);
		}
	}
}
