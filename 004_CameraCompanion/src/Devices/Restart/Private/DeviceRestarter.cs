/*
 * Restarts a device through the maintenance client and then waits for it to come back: a fixed
 * pause, then rediscovery, with the two failure statuses turned into exceptions. RestartAsync
 * sends the restart and then calls WaitForDeviceRestartAsync, which callers can also use on its
 * own after any other action that reboots the device.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Common.Delay;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Discovery;
using CameraCompanion.Devices.Maintenance;
using CameraCompanion.Devices.ProductInfo;
using Axis.Core.Contracts;
using Axis.Vapix;

namespace CameraCompanion.Devices.Restart.Private
{
	internal class DeviceRestarter : IDeviceRestarter
	{
		private readonly IMaintenanceClientWrapper maintenanceClient;
		private readonly IDelayService delayService;
		private readonly IRediscoveryService rediscoveryService;
		/// <summary>
		/// This fixed pause runs before rediscovery starts, and the cancellation token is passed to
		/// the delay service along with it.
		/// </summary>
		private readonly TimeSpan initialDelayTime = TimeSpan.FromSeconds(25);

		public DeviceRestarter(IMaintenanceClientWrapper maintenanceClient, IDelayService delayService,IRediscoveryService rediscoveryService)
		{
			this.maintenanceClient = maintenanceClient;
			this.delayService = delayService;
			this.rediscoveryService = rediscoveryService;
		}
		public async Task RestartAsync(ProductType productType, Device device, CancellationToken ct)
		{
			device.RequiresNotNull();

			await this.maintenanceClient.RestartAsync(device, ct);
			await this.WaitForDeviceRestartAsync(productType, device, ct);
		}

		public async Task WaitForDeviceRestartAsync(ProductType productType, Device device, CancellationToken ct)
		{
			device.RequiresNotNull();

			await this.delayService.WaitAsync(this.initialDelayTime, ct);

			var status = await this.rediscoveryService.WaitForDeviceAsync(productType, device, ct);

			// Only NoContact and InvalidCredentials throw here; any other status from rediscovery
			// counts as the device being back.
			if (status == ConnectionStatus.NoContact)
			{
				throw new NoContactException($"Device {device}, not found after restart.");
			}
			if (status == ConnectionStatus.InvalidCredentials)
			{
				throw new InvalidCredentialsException($"Device {device}, invalid credentials after restart.");
			}
		}
	}
}
