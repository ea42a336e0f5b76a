/*
 * Changes the administrator password on every accessible NVR in the site and on the storage
 * devices reached through each NVR's tunnel. ChangePasswordAsync builds one device per NVR serial
 * number using the old password and runs one update per NVR concurrently. Within each update, the
 * same device object, which still carries the old password, is used for both steps. Storage
 * devices are therefore updated first, and the NVR's own admin and root users are changed last.
 * Storage devices are chosen from the NVR device cache, keeping entries that have an address and
 * whose MAC address matches a device in the site.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Configuration.Caching.Nvr;
using CameraCompanion.Cameras;
using CameraCompanion.Sites.Access.Password;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.UserOperations;
using Common.Extensions;
using Common.Settings;

namespace CameraCompanion.Devices.Storage.Private.Configuration.NetworkStorage
{
    /// <summary>
    /// Updates the password on NVR and all known NVR storage devices.
    /// </summary>
    internal class NvrPasswordChanger : IChangePasswordPlugin
    {
        private readonly INvrAdminUserSetting nvrAdminUserSetting;
        private readonly INvrListService nvrListService;
        private readonly INvrUserInstallation nvrUserInstallation;
        private readonly IDeviceFactory deviceFactory;
        private readonly INvrTunnelStorageService nvrTunnelStorageService;
        private readonly INvrDevicesCache nvrDevicesCache;
        private readonly ICameraService cameraService;

        public NvrPasswordChanger(
            INvrAdminUserSetting nvrAdminUserSetting,
            INvrListService nvrListService,
            INvrUserInstallation nvrUserInstallation,
            IDeviceFactory deviceFactory,
            INvrTunnelStorageService nvrTunnelStorageService,
            INvrDevicesCache nvrDevicesCache,
            ICameraService cameraService)
        {
            this.nvrAdminUserSetting = nvrAdminUserSetting;
            this.nvrListService = nvrListService;
            this.nvrUserInstallation = nvrUserInstallation;
            this.deviceFactory = deviceFactory;
            this.nvrTunnelStorageService = nvrTunnelStorageService;
            this.nvrDevicesCache = nvrDevicesCache;
            this.cameraService = cameraService;
        }

        public async Task ChangePasswordAsync(string oldPassword, string newPassword)
        {
            // Only the serial numbers are kept. If the list is empty, no tasks are created and the
            // method completes at once.
            var nvrSerialNumbers = (await nvrListService.ListAccessibleNvrDevicesInSiteAsync()).Select(n => n.SerialNumber);

            // The user name comes from the admin user setting and the password is the old one,
            // because the NVRs have not been changed yet.
            var credential = new System.Net.NetworkCredential(nvrAdminUserSetting.Value, oldPassword);

            var tasks = new List<Task>();
            foreach (var serialNumber in nvrSerialNumbers)
            {
                var nvrDevice = deviceFactory.Create(serialNumber, credential);
                // CancellationToken.None is passed, so nothing started here can be cancelled.
                tasks.Add(UpdatePasswordInNvrAsync(nvrDevice, newPassword, CancellationToken.None));
            }

            // The per-NVR updates run in parallel. WhenAll waits for all of them and rethrows if
            // any failed, so one failing NVR does not stop the others from being attempted.
            await Task.WhenAll(tasks);
        }

        private async Task UpdatePasswordInNvrAsync(Device nvrDeviceWithOldCredentials, string newPassword, CancellationToken ct)
        {
            // This step must come first: once the next line changes the NVR users, the old
            // password held by this device object may no longer be accepted.
            await UpdatePasswordForNvrStorageDevicesAsync(nvrDeviceWithOldCredentials, newPassword, ct);
            await nvrUserInstallation.InstallAdminAndUpdateRootUserAsync(nvrDeviceWithOldCredentials, newPassword, ct);
        }

        private async Task UpdatePasswordForNvrStorageDevicesAsync(Device nvrDevice, string newPassword, CancellationToken ct)
        {
            var goalPasswordUpdateNetworkStorageDevicesSerialNumbers = await GetSerialNumbersToUpdateAsync(nvrDevice);

            // Select is lazy, so the update calls only start when WhenAll enumerates the sequence.
            var updatePasswordTasks = goalPasswordUpdateNetworkStorageDevicesSerialNumbers
                .Select((serialNumber) => nvrTunnelStorageService.UpdatePasswordOnTunnelDeviceAsync(nvrDevice, serialNumber, newPassword, ct));

            await Task.WhenAll(updatePasswordTasks);
        }

        private async Task<IEnumerable<string>> GetSerialNumbersToUpdateAsync(Device nvrDevice)
        {
            var nvrDevicesInfo = await nvrDevicesCache.GetAsync(nvrDevice.SerialNumber);

            var devicesInSite = cameraService.Devices;

            // An entry is kept only if its address is non-empty and its MAC address equals the
            // serial number of a site device. For example, a cached device with an address but no
            // matching site device is skipped.
            var reachableNvrTunnelDevices = nvrDevicesInfo
                .Where(d => !d.Address.IsEmpty())
                .Where(d => devicesInSite.Any(c => c.SerialNumber == d.MacAddress));

            // The MAC address is returned as the serial number that the tunnel update receives.
            return reachableNvrTunnelDevices
                .Select(d => d.MacAddress);
        }
    }
}
