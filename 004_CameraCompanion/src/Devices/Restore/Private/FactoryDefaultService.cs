/*
 * Performs a factory default or a settings restore on a device and then reconnects to it with the
 * default credentials. Both public entry points run one sequence. It first rewrites the cached
 * connection info to the HTTP policy without external device info, then runs the chosen
 * maintenance call, then waits for the device through the restarter. When discovery reports that
 * user setup is required, the default root user is added and discovery is tried again, with at
 * most two attempts.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Maintenance;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Devices.Restart;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Exceptions;
using CameraCompanion.SecurityMode;
using CameraCompanion.Sites.Access.Password;
using CameraCompanion.Wrappers.Vapix.Users;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix;

namespace CameraCompanion.Devices.Restore.Private
{
	internal class FactoryDefaultService : IFactoryDefaultService
	{
		private readonly IMaintenanceClientWrapper maintenanceClient;
		private readonly IDeviceRestarter deviceRestarter;
		private readonly IDeviceFactory deviceFactory;
		private readonly IDeviceConnectionInfoCache connectionInfoCache;
		private readonly IUsersClientWrapper usersClientWrapper;

		public FactoryDefaultService(
			IMaintenanceClientWrapper maintenanceClient,
			IDeviceRestarter deviceRestarter,
			IDeviceFactory deviceFactory,
			IDeviceConnectionInfoCache connectionInfoCache,
			IUsersClientWrapper usersClientWrapper)
		{
			this.maintenanceClient = maintenanceClient;
			this.deviceRestarter = deviceRestarter;
			this.deviceFactory = deviceFactory;
			this.connectionInfoCache = connectionInfoCache;
			this.usersClientWrapper = usersClientWrapper;
		}

		public async Task RestoreDeviceAsync(Device device, ProductType productType,CancellationToken ct)
		{
			device.RequiresNotNull();
			Log.Info($"Initializing Restore device for {device}");

			// The two entry points differ only in the maintenance delegate they pass in.
			await this.FactoryDefaultDeviceAsync(device, productType,this.RestoreSettingsAsync,ct);
		}

		public async Task FactoryDefaultAsync(Device device, ProductType productType,CancellationToken ct)
		{
			device.RequiresNotNull();
			Log.Info($"Initializing Factory default for {device}");

			await this.FactoryDefaultDeviceAsync(device, productType, this.SetFactoryDefaultSettingsAsync,ct);
		}

		private async Task FactoryDefaultDeviceAsync(Device device, ProductType productType,
			Func<Device, CancellationToken, Task> factoryDefault, CancellationToken ct)
		{
			// Waiting and user setup use this device object built with the default user name and
			// password. The reset call itself still goes to the original device with its current
			// credentials.
			var defaultedDevice = this.deviceFactory.Create(device.SerialNumber,new NetworkCredential(DefaultCredentials.AxisUserName, DefaultCredentials.DefaultAxisPassword));

			// This runs before the reset call, so the cache already holds the HTTP policy and no
			// external device info when the reset device is looked for.
			await this.RemoveTunnelInfoAndHttpsAsync(device);

			await factoryDefault(device, ct);

			await this.WaitForDeviceAndPerformUserSetupAsync(defaultedDevice, productType, ct);
		}

		private async Task WaitForDeviceAndPerformUserSetupAsync(Device device, ProductType productType, CancellationToken ct)
		{
			// Only the two user-setup exceptions are caught; NoContact, InvalidCredentials and any
			// other exception propagate. Example: attempt 1 throws UserSetupRequiredException, the
			// root user is added, and attempt 2 finds the device and returns.
			for (var currentIteration = 1; currentIteration <= 2; ++currentIteration)
			{
				try
				{
					Log.Info($"Searching for device {device}. Attempt {currentIteration}/2.");
					await this.deviceRestarter.WaitForDeviceRestartAsync(productType, device, ct);
					Log.Info($"Device {device} found after discovery.");

					return;
				}
				catch (UserSetupRequiredException)
				{
					await this.AddDefaultRootUserAsync(device, ct);
					if (currentIteration < 2)
					{
						Log.Info($"User setup completed for {device}. Retrying discovery.");
					}
				}
				catch (NvrUserSetupRequiredException)
				{
					await this.AddDefaultRootUserAsync(device, ct);
					if (currentIteration < 2)
					{
						Log.Info($"User setup completed for {device}. Retrying discovery.");
					}
				}
			}

			// This point is reached only when both attempts ended in a user-setup exception. The
			// method then logs and returns normally without throwing.
			Log.Info($"Failed to discover {device}.");
		}

		private async Task AddDefaultRootUserAsync(Device device, CancellationToken ct)
		{
			Log.Info($"User setup required for {device}. Performing setup.");

			// Callers in this class already pass a device with these default credentials, but a
			// new one is created here anyway.
			var deviceWithDefaultCredentials = this.deviceFactory.Create(device.SerialNumber,
				new NetworkCredential(DefaultCredentials.AxisUserName, DefaultCredentials.DefaultAxisPassword));
			try
			{
				await this.usersClientWrapper.AddDefaultRootUserAsync(deviceWithDefaultCredentials, ct);
			}
			catch (VapixException e)
			{
				Log.Info($"Unable to add user to {device}. {e.Message}");
			}
		}

		private async Task RemoveTunnelInfoAndHttpsAsync(Device device)
		{
			var connectionInfo = await this.connectionInfoCache.GetAsync(device);
			var securityModeInfo = connectionInfo.SecurityModeInfo;
			var newModeInfo = securityModeInfo.With(securityModePolicies: SecurityModePolicies.Http);

			// The address is kept (a device's address may not be null): a device that comes back
			// elsewhere is not reached there, and the restart wait rediscovers it.
			var newConnectionInfo = connectionInfo.With(securityModeInfo: newModeInfo, externalDeviceInfo: null);

			this.connectionInfoCache.AddOrUpdate(newConnectionInfo);
		}

		private async Task SetFactoryDefaultSettingsAsync(Device device, CancellationToken ct)
		{
			Log.Info($"Starting factory default on device {device}.");

			await this.maintenanceClient.SetFactoryDefaultSettingsAsync(device, ct);
		}

		private async Task RestoreSettingsAsync(Device device, CancellationToken ct)
		{
			Log.Info($"Starting restore on device {device}.");

			await this.maintenanceClient.RestoreSettingsAsync(device, ct);
		}
	}
}
