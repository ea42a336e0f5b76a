/*
 * Creates and updates tunnel devices for a camera on an NVR, and changes their password, through
 * the NVR storage client wrapper. Create and update first enable IPv6 on the camera and wait for
 * it, then prepare the NVR for IPv6 storage. They then pick the camera's IPv6 address when both
 * the NVR and the camera have one, and its regular address otherwise. All three operations send
 * the configured admin user name with the site password. A failed wrapper call or an NvrException
 * is logged and returns false, while other exceptions reach the caller.
 */
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using CameraCompanion.Cameras.AddCameras;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Exceptions;
using CameraCompanion.Wrappers.Vapix.Nvr.Storage;
using Axis.Core.Logging;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage.Installation.Private.Tunnel
{
    internal class NvrTunnelStorageService : INvrTunnelStorageService
    {
        private readonly INvrStorageClientWrapper nvrStorageClientWrapper;
        private readonly IDeviceConnectionInfoCache deviceConnectionInfoCache;
        private readonly IAdminUserNameSetting adminUserNameSetting;
        private readonly IIpv6DeviceStorageService ipv6DeviceStorageService;
        private readonly INvrIpv6InstallationService nvrIpv6InstallationService;

        public NvrTunnelStorageService(INvrStorageClientWrapper nvrStorageClientWrapper,
            IDeviceConnectionInfoCache deviceConnectionInfoCache,
            IAdminUserNameSetting adminUserNameSetting,
            IIpv6DeviceStorageService ipv6DeviceStorageService,
            INvrIpv6InstallationService nvrIpv6InstallationService)
        {
            this.nvrStorageClientWrapper = nvrStorageClientWrapper;
            this.deviceConnectionInfoCache = deviceConnectionInfoCache;
            this.adminUserNameSetting = adminUserNameSetting;
            this.ipv6DeviceStorageService = ipv6DeviceStorageService;
            this.nvrIpv6InstallationService = nvrIpv6InstallationService;
        }

        /// <summary>
        /// Returns true only if the wrapper reports success, and false on wrapper failure or an
        /// NvrException.
        /// </summary>
        public async Task<bool> CreateTunnelDeviceAsync(Device nvrDevice,
            string serial,
            string sitePassword,
            CancellationToken ct)
        {
            Parameter.RequiresNotNull(nvrDevice);
            Parameter.RequiresNotNullOrWhiteSpace(serial);

            try
            {
                // The camera device is built with the NVR device's credentials here, whereas the
                // update path uses the admin user name and site password.
                await ipv6DeviceStorageService.EnableIpv6AndWaitForDeviceAsync(new Device(serial, nvrDevice.Credentials), ct);
                await nvrIpv6InstallationService.PrepareNvrForIpv6StorageAsync(nvrDevice, ct);

                // Connection info is read only after IPv6 has been enabled, so it can hold the
                // camera's IPv6 address.
                var cameraConnectionInfo = await deviceConnectionInfoCache.GetAsync(serial);
                var supportsIpv6 = await SystemSupportsIpv6Async(nvrDevice, cameraConnectionInfo);

                Log.Info($"Configuring {serial} with tunnel device on {nvrDevice}. Ipv6: {supportsIpv6}.");

                // The tunnel target is the camera's IPv6 address only when SystemSupportsIpv6Async
                // returned true, and its regular address otherwise.
                var createSuccess = await nvrStorageClientWrapper.CreateTunnelDeviceAsync(nvrDevice,
                    serial,
                    new NetworkCredential(adminUserNameSetting.Value, sitePassword),
                    supportsIpv6 ? cameraConnectionInfo.Ipv6Address : cameraConnectionInfo.Address, ct);

                if (!createSuccess)
                {
                    Log.Warn($"Failed to create NVR tunnel device {serial} on {nvrDevice}");
                }

                return createSuccess;
            }
            catch (NvrException exception)
            {
                // Only NvrException is caught, so cancellation and other errors from the IPv6
                // steps or the cache still propagate.
                Log.Warn($"Failed to create NVR tunnel device {serial} on {nvrDevice}. {exception}.");
                return false;
            }
        }

        /// <summary>
        /// Follows the same steps as creation but calls the wrapper's update method instead.
        /// </summary>
        public async Task<bool> UpdateTunnelDeviceAsync(Device nvrDevice,
            string serial,
            string sitePassword,
            CancellationToken ct)
        {
            Parameter.RequiresNotNull(nvrDevice);
            Parameter.RequiresNotNullOrWhiteSpace(serial);

            try
            {
                // The camera is reached with the admin user name and site password, not with the
                // NVR's credentials as in creation.
                await ipv6DeviceStorageService.EnableIpv6AndWaitForDeviceAsync(new Device(serial, new NetworkCredential(adminUserNameSetting.Value, sitePassword)), ct);
                await nvrIpv6InstallationService.PrepareNvrForIpv6StorageAsync(nvrDevice, ct);

                var cameraConnectionInfo = await deviceConnectionInfoCache.GetAsync(serial);
                var supportsIpv6 = await SystemSupportsIpv6Async(nvrDevice, cameraConnectionInfo);

                Log.Info($"Configuring {serial} with tunnel device on {nvrDevice}. Ipv6: {supportsIpv6}.");

                var updateSuccess = await nvrStorageClientWrapper.UpdateTunnelDeviceAsync(nvrDevice,
                    serial,
                    new NetworkCredential(adminUserNameSetting.Value, sitePassword),
                    supportsIpv6 ? cameraConnectionInfo.Ipv6Address : cameraConnectionInfo.Address, ct);

                if (!updateSuccess)
                {
                    Log.Warn($"Failed to update NVR tunnel device {serial} on {nvrDevice}");
                }

                return updateSuccess;
            }
            catch (NvrException exception)
            {
                Log.Warn($"Failed to update NVR tunnel device {serial} on {nvrDevice}. {exception}.");
                return false;
            }
        }

        /// <summary>
        /// Changes only the stored credentials, so no IPv6 preparation or address lookup is done.
        /// </summary>
        public async Task<bool> UpdatePasswordOnTunnelDeviceAsync(Device nvrDevice,
            string serial,
            string sitePassword,
            CancellationToken ct)
        {
            Parameter.RequiresNotNull(nvrDevice);
            Parameter.RequiresNotNullOrWhiteSpace(serial);

            try
            {
                Log.Info($"Updating password for {serial} with tunnel device on {nvrDevice}.");

                var updateSuccess = await nvrStorageClientWrapper.UpdatePasswordOnTunnelDeviceAsync(nvrDevice,
                    serial,
                    new NetworkCredential(adminUserNameSetting.Value, sitePassword), ct);

                if (!updateSuccess)
                {
                    Log.Warn($"Failed to update password for NVR tunnel device {serial} on {nvrDevice}");
                }

                return updateSuccess;
            }
            catch (NvrException exception)
            {
                Log.Warn($"Failed to update password for NVR tunnel device {serial} on {nvrDevice}. {exception}.");
                return false;
            }
        }

        /// <summary>
        /// True only when both the NVR and the camera report a non-empty IPv6 address. For example,
        /// if the NVR has one but the camera's is empty, this returns false and the caller uses the
        /// camera's regular address.
        /// </summary>
        private async Task<bool> SystemSupportsIpv6Async(Device nvrDevice, ConnectionInfo cameraConnectionInfo)
        {
            var nvrConnectionInfo = await deviceConnectionInfoCache.GetAsync(nvrDevice);
            return !string.IsNullOrEmpty(nvrConnectionInfo.Ipv6Address)
                   && !string.IsNullOrEmpty(cameraConnectionInfo.Ipv6Address);
        }
    }
}
