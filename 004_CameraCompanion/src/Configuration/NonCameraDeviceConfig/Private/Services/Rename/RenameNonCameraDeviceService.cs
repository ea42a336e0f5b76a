/*
 * Renames a non-camera device kept by the settings service and then synchronizes the current
 * internet site. RenameAsync looks the device up by serial number and stores the renamed device
 * through AddOrUpdate. It awaits the site synchronization only after that store, and returns true
 * only on the path where both have run.
 */
namespace CameraCompanion.Configuration.NonCameraDeviceConfig.Private.Services.Rename
{
    using System.Threading;
    using System.Threading.Tasks;

    using Axis.Core;
    using Contracts = Axis.Core.Contracts;
    using Axis.Core.DependencyInjection;
    using Axis.Core.Logging;

    using CameraCompanion.NonCameraDevices;
    using CameraCompanion.Sites.InternetSites;

    /// <summary>
    /// The rename device service.
    /// </summary>
    [SingleInstance]
    internal class RenameNonCameraDeviceService : IRenameNonCameraDeviceService
    {
        private readonly INonCameraDeviceSettingService nonCameraDeviceSettingService;

        private readonly IInternetSiteSyncService internetSiteSyncService;

        /// <summary>
        /// Initializes a new instance of the <see cref="RenameNonCameraDeviceService"/> class.
        /// </summary>
        /// <param name="nonCameraDeviceSettingService">
        /// The non camera device setting service.
        /// </param>
        /// <param name="internetSiteSyncService">
        /// The internet site sync service.
        /// </param>
        public RenameNonCameraDeviceService(
            INonCameraDeviceSettingService nonCameraDeviceSettingService,
            IInternetSiteSyncService internetSiteSyncService)
        {
            this.nonCameraDeviceSettingService = nonCameraDeviceSettingService;
            this.internetSiteSyncService = internetSiteSyncService;
        }

        /// <inheritdoc />
        public async Task<bool> RenameAsync(string serialNumber, string name, CancellationToken ct)
        {
            Contracts.Parameter.RequiresNotNull(serialNumber, nameof(serialNumber));
            Contracts.Parameter.RequiresNotNullOrWhiteSpace(name, nameof(name));

            // The comparison is string.Equals, which is ordinal and case-sensitive, so changing
            // "Lobby" to "lobby" counts as a rename. A device whose name already equals the new
            // one also fails this test, and the method returns false for it just as for an unknown
            // serial number.
            if (this.nonCameraDeviceSettingService.TryGetDevice(serialNumber, out var device)
                && !device.Name.Equals(name))
            {
                Log.Info($"Renaming {serialNumber} from '{device.Name}' to '{name}'.");

                var updatedDevice = device.With(name: name);
                // The update goes through AddOrUpdate as a one-element array; only the value
                // returned by With is passed on.
                this.nonCameraDeviceSettingService.AddOrUpdate(new[] { updatedDevice });
                // Synchronization comes after the store so that the site is synced once the new
                // name is saved. An exception from it leaves RenameAsync before it returns true,
                // while the stored rename stays in place.
                await this.TrySynchronizeCurrentSiteAsync(ct);

                return true;
            }

            Log.Warn($"Found no device with serial number '{serialNumber}'.");
            return false;
        }

        private async Task TrySynchronizeCurrentSiteAsync(CancellationToken ct)
        {
            // The sync is awaited directly with nothing caught, so any exception reaches the
            // caller of RenameAsync.
            await this.internetSiteSyncService.SynchronizeCurrentSiteAsync(true, ct);
        }
    }
}
