/*
 * Exposes addon operations for a Device. Each method first converts the Device to a VapixDevice
 * through the converter, then forwards the call and the caller's cancellation token to the addon
 * client. The conversion is always awaited before the client call, so a failed conversion stops
 * the operation before the client is reached. Uninstall, start and stop check their arguments and
 * log before converting. The remote install also waits a fixed period after its client call
 * returns.
 */
using Axis.Core.Logging;
using Axis.Vapix.Addon;
using CameraCompanion.Cameras;
using CameraCompanion.Common.Delay;
using CameraCompanion.Devices;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using static Axis.Core.Contracts.Parameter;

namespace CameraCompanion.Wrappers.Vapix.Addon.Private
{
	internal class AddonClientWrapper : IAddonClientWrapper
	{
		private readonly IAddonClient addOnClient;
		private readonly IToVapixDeviceConverter toVapixDeviceConverter;
		private readonly IDelayService delayService;
		/// <summary>
		/// Pause handed to delayService after a remote install. Despite the name, it is never
		/// passed to the client call itself.
		/// </summary>
		private readonly TimeSpan remoteAddonUpgradeTimeout = TimeSpan.FromSeconds(15);

		public AddonClientWrapper(IAddonClient addOnClient, IToVapixDeviceConverter toVapixDeviceConverter, IDelayService delayService)
		{
			this.addOnClient = addOnClient;
			this.toVapixDeviceConverter = toVapixDeviceConverter;
			this.delayService = delayService;
		}

		public async Task<IEnumerable<Axis.Vapix.Addon.Addon>> ListInstalledAddonsAsync(Device device, CancellationToken ct)
		{
			// A null device fails here, before the converter or the client is used.
			RequiresNotNull(device);
			var vapixDevice = await this.toVapixDeviceConverter.ToVapixDeviceAsync(device);
			return await this.addOnClient.ListInstalledAddonsAsync(vapixDevice, ct);
		}

		/// <summary>
		/// Stateless addon installation.
		/// </summary>
		public async Task InstallAsync(Device device, string filePath, CancellationToken ct)
		{
			// The message is logged before conversion, so it appears even when conversion or
			// installation then fails.
			Log.Info($"Installing addon on {device}.");
			var vapixDevice = await this.toVapixDeviceConverter.ToVapixDeviceAsync(device);

			await this.addOnClient.InstallAsync(vapixDevice, filePath, ct);
		}

		public async Task InstallRemoteAsync(Device device, string filePath, CancellationToken ct)
		{
			var vapixDevice = await this.toVapixDeviceConverter.ToVapixDeviceAsync(device);

			await this.addOnClient.InstallAndStartRemoteAsync(vapixDevice, filePath, ct);
			// The wait is reached only if InstallAndStartRemoteAsync completes without throwing,
			// and it receives the same token.
			await this.delayService.WaitAsync(this.remoteAddonUpgradeTimeout, ct);
		}

		public async Task UninstallAsync(Device device, string id, CancellationToken ct)
		{
			RequiresNotNull(device);
			// The id must also be non-blank, and this is checked before anything is logged.
			RequiresNotNullOrWhiteSpace(id);

			Log.Info($"Uninstalling addon '{id}' on {device}.");
			var vapixDevice = await this.toVapixDeviceConverter.ToVapixDeviceAsync(device);

			await this.addOnClient.UninstallAsync(vapixDevice, id, ct, 3);
		}

		public async Task StartAsync(Device device, string id, CancellationToken ct)
		{
			RequiresNotNull(device);
			RequiresNotNullOrWhiteSpace(id);

			Log.Info($"Starting addon '{id}' on {device}.");
			var vapixDevice = await this.toVapixDeviceConverter.ToVapixDeviceAsync(device);

			await this.addOnClient.StartAsync(vapixDevice, id, ct, 3);
		}

		public async Task StopAsync(Device device, string id, CancellationToken ct)
		{
			RequiresNotNull(device);
			RequiresNotNullOrWhiteSpace(id);

			Log.Info($"Stopping addon '{id}' on {device}.");
			var vapixDevice = await this.toVapixDeviceConverter.ToVapixDeviceAsync(device);

			await this.addOnClient.StopAsync(vapixDevice, id, ct, 3);
		}
	}
}
