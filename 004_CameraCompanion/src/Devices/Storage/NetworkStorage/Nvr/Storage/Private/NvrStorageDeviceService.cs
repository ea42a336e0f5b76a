/*
 * Registers, reconfigures or re-credentials a camera, identified by its serial, as an external
 * storage device on an NVR. Create and update first prepare the NVR for IPv6 storage and read
 * cached connection info for both the camera and the NVR. They pass the camera's IPv6 address when
 * both sides have one, and its regular address otherwise. Every credential pairs the configured
 * admin user name with the site password the caller supplies. Each public method returns false and
 * logs a warning on a false service result or on NvrException or VapixException; any other
 * exception propagates.
 */
using Axis.Core.Contracts;
using Axis.Core.Logging;
using CameraCompanion.Cameras.AddCameras;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Storage.Nvr;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Exceptions;
using Common.Settings;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage.Private
{
    internal class NvrStorageDeviceService : INvrStorageDeviceService
    {
        private readonly INvrStorageService nvrStorageService;
        private readonly IDeviceConnectionInfoCache deviceConnectionInfoCache;
        private readonly IAdminUserNameSetting adminUserNameSetting;
        private readonly INvrIpv6InstallationService nvrIpv6InstallationService;

        public NvrStorageDeviceService(INvrStorageService nvrStorageService, IDeviceConnectionInfoCache deviceConnectionInfoCache, IAdminUserNameSetting adminUserNameSetting, INvrIpv6InstallationService nvrIpv6InstallationService)
        {
            this.nvrStorageService = nvrStorageService;
            this.deviceConnectionInfoCache = deviceConnectionInfoCache;
            this.adminUserNameSetting = adminUserNameSetting;
            this.nvrIpv6InstallationService = nvrIpv6InstallationService;
        }

        public async Task<bool> CreateAsync(Device nvrDevice, string serial, string sitePassword, CancellationToken ct)
        {
            Parameter.RequiresNotNull(nvrDevice, nameof(nvrDevice));
            Parameter.RequiresNotNullOrWhiteSpace(serial, nameof(serial));

            try
            {
                // Runs on every create before the address is chosen, even when IPv6 ends up
                // unused.
                await nvrIpv6InstallationService.PrepareNvrForIpv6StorageAsync(nvrDevice, ct);

                // The cached entry for the camera supplies both candidate addresses used below.
                var cameraConnectionInfo = await deviceConnectionInfoCache.GetAsync(serial); //It may have been pinged at page 2.

                // The decision also needs the NVR's own cached info, which the helper fetches.
                var supportsIpv6 = await SystemSupportsIpv6Async(nvrDevice, cameraConnectionInfo);

                Log.Info($"Configuring {serial} with device on {nvrDevice}. Ipv6: {supportsIpv6}.");

                // The NVR is given the camera's IPv6 address only when both ends have one, else
                // the cached Address.
                var result = await nvrStorageService.CreateExternalDeviceAsync(
                    nvrDevice,
                    serial,
                    new NetworkCredential(adminUserNameSetting.Value, sitePassword),
                    supportsIpv6 ? cameraConnectionInfo.Ipv6Address : cameraConnectionInfo.Address,
                    ct);

                if (!result)
                {
                    Log.Warn($"Failed to create NVR device {serial} on {nvrDevice}");
                }
                return result;
            }
            catch (NvrException nvrException)
            {
                Log.Warn($"Failed to create NVR device {serial} on {nvrDevice}. {nvrException}.");
                return false;
            }
            catch (VapixException vapixException)
            {
                Log.Warn($"Failed to create NVR device {serial} on {nvrDevice}. {vapixException}.");
                return false;
            }
        }

        /// <summary>
        /// Follows the same steps as CreateAsync, but ends in UpdateExternalDeviceAsync and logs
        /// update-specific messages.
        /// </summary>
        public async Task<bool> UpdateAsync(Device nvrDevice, string serial, string sitePassword, CancellationToken ct)
        {
            Parameter.RequiresNotNull(nvrDevice, nameof(nvrDevice));
            Parameter.RequiresNotNullOrWhiteSpace(serial, nameof(serial));

            try
            {
                await nvrIpv6InstallationService.PrepareNvrForIpv6StorageAsync(nvrDevice, ct);

                var cameraConnectionInfo = await deviceConnectionInfoCache.GetAsync(serial); //It may have been pinged at page 2.

                var supportsIpv6 = await SystemSupportsIpv6Async(nvrDevice, cameraConnectionInfo);

                Log.Info($"Configuring {serial} with device on {nvrDevice}. Ipv6: {supportsIpv6}.");

                var result = await nvrStorageService.UpdateExternalDeviceAsync(
                    nvrDevice,
                    serial,
                    new NetworkCredential(adminUserNameSetting.Value, sitePassword),
                    supportsIpv6 ? cameraConnectionInfo.Ipv6Address : cameraConnectionInfo.Address,
                    ct);

                if (!result)
                {
                    Log.Warn($"Failed to update NVR device {serial} on {nvrDevice}");
                }
                return result;
            }
            catch (NvrException nvrException)
            {
                Log.Warn($"Failed to update NVR device {serial} on {nvrDevice}. {nvrException}.");
                return false;
            }
            catch (VapixException vapixException)
            {
                Log.Warn($"Failed to update NVR device {serial} on {nvrDevice}. {vapixException}.");
                return false;
            }
        }

        /// <summary>
        /// Unlike create and update, this skips IPv6 preparation and address lookup and sends only
        /// the credential for the serial.
        /// </summary>
        public async Task<bool> UpdatePasswordAsync(Device nvrDevice, string serial, string sitePassword, CancellationToken ct)
        {
            Parameter.RequiresNotNull(nvrDevice, nameof(nvrDevice));
            Parameter.RequiresNotNullOrWhiteSpace(serial, nameof(serial));

            try
            {
                Log.Info($"Updating password for {serial} with device on {nvrDevice}.");

                var result = await nvrStorageService.UpdatePasswordOnExternalDeviceAsync(
                    nvrDevice,
                    serial,
                    new NetworkCredential(adminUserNameSetting.Value, sitePassword),
                    ct);

                if (!result)
                {
                    Log.Warn($"Failed to update password for NVR device {serial} on {nvrDevice}");
                }
                return result;
            }
            catch (NvrException nvrException)
            {
                Log.Warn($"Failed to update password for NVR device {serial} on {nvrDevice}. {nvrException}.");
                return false;
            }
            catch (VapixException vapixException)
            {
                Log.Warn($"Failed to update password for NVR device {serial} on {nvrDevice}. {vapixException}.");
                return false;
            }
        }

        /// <summary>
        /// True only when both cached entries have a non-empty Ipv6Address; a camera with IPv6
        /// paired with an NVR without one falls back to its Address.
        /// </summary>
        private async Task<bool> SystemSupportsIpv6Async(Device nvrDevice, ConnectionInfo cameraConnectionInfo)
        {
            var nvrConnectionInfo = await deviceConnectionInfoCache.GetAsync(nvrDevice); //It may have been pinged at page 2.
            return !string.IsNullOrEmpty(nvrConnectionInfo.Ipv6Address) && !string.IsNullOrEmpty(cameraConnectionInfo.Ipv6Address);
        }
    }
}
