/*
 * Changes the admin password on every accessible NVR in the site. For each NVR serial number it
 * creates a device with the admin user name and the old password. Across NVRs the work runs
 * concurrently. For each NVR, it first updates the password for the attached devices that are also
 * cameras in the site, and after that installs the admin and updates the root user with the new
 * password. Both steps use the same device object, which holds the old credentials.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.UserOperations;
using CameraCompanion.Configuration.Caching.Nvr;
using CameraCompanion.Cameras;

namespace CameraCompanion.Devices.Nvr.Private
{
    internal class NvrPasswordChanger: INvrPasswordChanger
    {
        private readonly INvrAdminUserSetting nvrAdminUserSetting;
        private readonly INvrListService nvrListService;
        private readonly INvrUserInstallation nvrUserInstallation;
        private readonly IDeviceFactory deviceFactory;
        private readonly INvrStorageDeviceService nvrStorageDeviceService;
        private readonly INvrDevicesCache nvrDevicesCache;
        private readonly ICameraService cameraService;
        
        public NvrPasswordChanger(INvrAdminUserSetting nvrAdminUserSetting, INvrListService nvrListService, INvrUserInstallation nvrUserInstallation, IDeviceFactory deviceFactory, 
						INvrStorageDeviceService nvrStorageDeviceService, INvrDevicesCache nvrDevicesCache, ICameraService cameraService)
        {
            this.nvrAdminUserSetting = nvrAdminUserSetting;
            this.nvrListService = nvrListService;
            this.nvrUserInstallation = nvrUserInstallation;
            this.deviceFactory = deviceFactory;
			this.nvrStorageDeviceService = nvrStorageDeviceService;
            this.nvrDevicesCache = nvrDevicesCache;
            this.cameraService = cameraService;
        }

        public async Task ChangePasswordAsync(string oldPassword, string newPassword)
        {
            var serialNumbers = (await nvrListService.ListAccessibleNvrDevicesInSiteAsync()).Select(n => n.SerialNumber);
            // The user name comes from the admin user setting, and the old password is used for
            // every NVR.
            var credentials = new NetworkCredential(nvrAdminUserSetting.Value, oldPassword);
            var nvrUpdatePasswordTasks = new List<Task>();

            foreach (var serialNumber in serialNumbers)
            {
                var nvrDevice = deviceFactory.Create(serialNumber, credentials);
                // No cancellation is passed. The tasks for all NVRs start here and run
                // concurrently.
                nvrUpdatePasswordTasks.Add(UpdatePasswordInNvrAsync(nvrDevice, newPassword, CancellationToken.None));
            }
            
            // WhenAll waits for every NVR, and the await then surfaces a failure from any one of
            // them.
            await Task.WhenAll(nvrUpdatePasswordTasks);
        }

        private async Task UpdatePasswordInNvrAsync(Device nvrDeviceWithOldCredentials, string newPassword, CancellationToken ct)
        {
            // All storage updates finish, using the old credentials, before the admin and root
            // user update starts.
            await UpdatePasswordForNvrStorageDevicesAsync(nvrDeviceWithOldCredentials, newPassword, ct);
            await nvrUserInstallation.InstallAdminAndUpdateRootUserAsync(nvrDeviceWithOldCredentials, ct, newPassword);
		}

        private async Task UpdatePasswordForNvrStorageDevicesAsync(Device nvrDevice, string newPassword, CancellationToken ct)
        {
			// Updates for all selected devices run concurrently; if nothing is selected, the call
			// completes at once.
			await Task.WhenAll(
				(await GetSerialNumbersToUpdateAsync(nvrDevice))
					.Select(serialNumber => nvrStorageDeviceService.UpdatePasswordAsync(nvrDevice, serialNumber, newPassword, ct)));
		}

        private async Task<IEnumerable<string>> GetSerialNumbersToUpdateAsync(Device nvrDevice)
		{
			var nvrAttachedCameras = await nvrDevicesCache.GetAsync(nvrDevice.SerialNumber);
			var devicesInSite = cameraService.Devices;
			// Keeps attached devices that have a non-empty address and whose MAC address equals
			// the serial number of a camera in the site. Those MAC addresses are the identifiers
			// passed to UpdatePasswordAsync.
			return nvrAttachedCameras
				.Where(
					d => !d.Address.IsEmpty() && devicesInSite.Any(c => c.SerialNumber == d.MacAddress))
				.Select(d => d.MacAddress);
		}	
    }
}
