/*
 * Carries out add-on operations on a device. Each method first resolves the application's Device
 * to a VapixDevice through the injected converter, then passes it with the caller's token to the
 * add-on client. The conversion is awaited before the client call, so a failed conversion stops
 * the operation. The remote install adds a fixed wait through the delay service after the client
 * call finishes.
 */
namespace CameraCompanion.Devices.Addons.Private
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Core.Contracts;
    using Axis.Core.Logging;
    using Axis.Vapix;
    using Axis.Vapix.Addon;
    using CameraCompanion.Cameras;
    using CameraCompanion.Common.Delay;

    internal class AddonClientWrapper : IAddonClientWrapper
    {
        private readonly IAddonClient addOnClient;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;
        /// <summary>
        /// InstallRemoteAsync awaits this fixed 15-second pause after the remote install and start,
        /// and the caller's token can also cancel the wait.
        /// </summary>
        private readonly TimeSpan remoteAddonUpgradeTimeout = TimeSpan.FromSeconds(15);
        private readonly IDelayService delayService;

        public AddonClientWrapper(IAddonClient addOnClient, IToVapixDeviceConverter toVapixDeviceConverter, IDelayService delayService)
        {
            this.addOnClient = addOnClient;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
            this.delayService = delayService;
        }

        public async Task<IEnumerable<Addon>> ListInstalledAddonsAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);
            var vapixDevice = await this.toVapixDeviceConverter.ToVapixDeviceAsync(device);

            return await this.addOnClient.ListInstalledAddonsAsync(vapixDevice, ct);
        }

        public async Task InstallAsync(Device device, string filePath, CancellationToken ct)
        {
            // The log entry is written before the conversion, so it appears even when the
            // conversion or the install later fails.
            Log.Info($"Installing addon on {device}.");
            var vapixDevice = await this.toVapixDeviceConverter.ToVapixDeviceAsync(device);

            await this.addOnClient.InstallAsync(vapixDevice, filePath, ct);
        }

        public async Task InstallRemoteAsync(Device device, string filePath, CancellationToken ct)
        {
            var vapixDevice = await this.toVapixDeviceConverter.ToVapixDeviceAsync(device);

            await this.addOnClient.InstallAndStartRemoteAsync(vapixDevice, filePath, ct);

            // This wait starts only after InstallAndStartRemoteAsync completes. Cancelling during
            // the wait therefore leaves the add-on already installed and started on the device.
            await this.delayService.WaitAsync(this.remoteAddonUpgradeTimeout, ct);
        }

        public async Task UninstallAsync(Device device, string id, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);
            // Null, empty or whitespace ids are rejected before any logging or device call. Start
            // and stop follow the same order: check, log, convert, call.
            Parameter.RequiresNotNullOrWhiteSpace(id);

            Log.Info($"Uninstalling addon '{id}' on {device}.");
            var vapixDevice = await this.toVapixDeviceConverter.ToVapixDeviceAsync(device);

            await this.addOnClient.UninstallAsync(vapixDevice, id, ct);
        }

        public async Task StartAsync(Device device, string id, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);
            Parameter.RequiresNotNullOrWhiteSpace(id);

            Log.Info($"Starting addon '{id}' on {device}.");
            var vapixDevice = await this.toVapixDeviceConverter.ToVapixDeviceAsync(device);

            await this.addOnClient.StartAsync(vapixDevice, id, ct);
        }

        public async Task StopAsync(Device device, string id, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);
            Parameter.RequiresNotNullOrWhiteSpace(id);

            Log.Info($"Stopping addon '{id}' on {device}.");
            var vapixDevice = await this.toVapixDeviceConverter.ToVapixDeviceAsync(device);

            await this.addOnClient.StopAsync(vapixDevice, id, ct);
        }
    }
}
