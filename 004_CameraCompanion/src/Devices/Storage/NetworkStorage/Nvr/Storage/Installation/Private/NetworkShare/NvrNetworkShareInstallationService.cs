/*
 * Creates or refreshes the network share on an NVR that a camera records to. PrepareStorageAsync
 * handles one device: it installs the NVR configuration, creates or updates the share, then
 * recalculates quota. InstallStoragePerNvrAsync handles a batch of cameras on one NVR and makes
 * one create or update per camera serial. On the create path the storage device is registered
 * before a share is added. On the update path the existing share is found by MAC address and gets
 * a fresh password. Most failures come back as FailedStorageInfo values rather than exceptions.
 */
using Axis.Core.Contracts;
using Axis.Core.Logging;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Storage.Nvr;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Exceptions;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage.Private;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix;
using CameraCompanion.SetupWizard;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage.Installation.Private.NetworkShare
{
    internal class NvrNetworkShareInstallationService : NvrStorageInstallerPluginBase<NvrDeviceStorageInfo>, INvrNetworkShareInstallationService
    {
        /// <summary>
        /// This quota is sent with every share created or updated here. In PrepareStorageAsync the
        /// quota service call after the share step sets the quota again.
        /// </summary>
        private const int DefaultTemporaryQuotaSize = 0;
        
        private readonly INvrStorageService nvrStorageService;
        private readonly INvrShareNameSetting shareNameSetting;
        private readonly INvrQuotaService nvrQuotaService;
        private readonly IDeviceConnectionInfoCache deviceConnectionInfoCache;
        private readonly INvrConfigurationService nvrConfigurationService;

        public NvrNetworkShareInstallationService(INvrStorageService nvrStorageService, INvrShareNameSetting shareNameSetting, INvrQuotaService nvrQuotaService, IDeviceConnectionInfoCache deviceConnectionInfoCache, INvrConfigurationService nvrConfigurationService)
        {
            this.nvrStorageService = nvrStorageService;
            this.shareNameSetting = shareNameSetting;
            this.nvrQuotaService = nvrQuotaService;
            this.deviceConnectionInfoCache = deviceConnectionInfoCache;
            this.nvrConfigurationService = nvrConfigurationService;
        }

        /// <summary>
        /// Returns ShareToInstall only when the share step succeeds. A FailedStorageInfo result
        /// gives null through the as cast. An NvrException or VapixException is logged and also
        /// gives null, while other exceptions reach the caller.
        /// </summary>
        public async Task<NetworkShareInfo> PrepareStorageAsync(NvrDeviceStorageInfo nvrDeviceStorageInfo, string serial, CancellationToken ct)
        {
            Parameter.RequiresNotNull(nvrDeviceStorageInfo, nameof(nvrDeviceStorageInfo));
            Parameter.RequiresNotNull(serial, nameof(serial));

            try
            {
                await nvrConfigurationService.InstallAsync(nvrDeviceStorageInfo.NvrDevice, ct);
                
                IStorageInformation newStorageInfo;

                // An installed device reuses its share, matched by MAC. A new device is first
                // registered under the given serial.
                if (nvrDeviceStorageInfo.IsDeviceInstalledOnNvr)
                {
                    newStorageInfo = await UpdateDeviceAndShareAsync(nvrDeviceStorageInfo, DefaultTemporaryQuotaSize, ct);
                }
                else
                {
                    newStorageInfo = await CreateDeviceAndShareAsync(nvrDeviceStorageInfo, serial, ct);
                }

                // This runs even when the share step returned a FailedStorageInfo, because those
                // failures are values and not exceptions.
                await nvrQuotaService.UpdateQuotaAsync(nvrDeviceStorageInfo.NvrDevice, ct);

                return (newStorageInfo as NvrShareStorageInfo)?.ShareToInstall;
            }
            catch (NvrException e)
            {
                Log.Warn($"Failed to update NVR storage on {nvrDeviceStorageInfo.NvrDevice}. {e}.");
                return null;
            }
            catch (VapixException e)
            {
                Log.Warn($"Failed to update NVR storage on {nvrDeviceStorageInfo.NvrDevice}. {e}.");
                return null;
            }
        }

        /// <summary>
        /// Example: cameras A/source 0, A/source 1 and B/source 0 form two serial groups. That
        /// means two create-or-update calls, and three results, one per camera, with both A entries
        /// holding the same storage info. The first camera's storage info is used only to name the
        /// NVR in warnings.
        /// </summary>
        protected override async Task<IEnumerable<CameraInstallResult>> InstallStoragePerNvrAsync(IEnumerable<WizardCamera> camerasToBeInstalledOnThisNvr, string sitePassword, CancellationToken ct, int maxAge = 30)
        {
            var result = new List<CameraInstallResult>();
            // This sits before the try block, so an empty camera sequence makes First throw to the
            // caller.
            var nonCameraSpecificNvrInformation = (NvrDeviceStorageInfo)camerasToBeInstalledOnThisNvr.First().StorageInformation;

            try
            {
                var devicesCameraList = camerasToBeInstalledOnThisNvr.GroupBy(camera => camera.SerialNumber).ToList();

                Log.Debug("Prepare NVR IPv6 storage called from NvrStorageInstallationService.");

                foreach (var deviceCameraList in devicesCameraList)
                {
                    // The first camera's storage info stands for every video source of that
                    // serial.
                    var cameraStorageInfo = (NvrDeviceStorageInfo)deviceCameraList.First().StorageInformation;
                    IStorageInformation nvrStorageInfo;

                    if (cameraStorageInfo.IsDeviceInstalledOnNvr)
                    {
                        nvrStorageInfo = await UpdateDeviceAndShareAsync(cameraStorageInfo, DefaultTemporaryQuotaSize, ct);
                    }
                    else
                    {
                        nvrStorageInfo = await CreateDeviceAndShareAsync(cameraStorageInfo, deviceCameraList.First().SerialNumber, ct);
                    }

                    foreach (var camera in deviceCameraList)
                    {
                        result.Add(new CameraInstallResult(camera, nvrStorageInfo));
                    }
                }
            }
            catch (NvrException e)
            {
                Log.Warn($"Failed to prepare storage on NVR: {nonCameraSpecificNvrInformation.NvrDevice}." + $" {e}");

                // One NvrException or VapixException anywhere in the loop discards the results
                // gathered so far. The whole input is then returned through
                // CreateFailedInstallResults.
                return CreateFailedInstallResults(camerasToBeInstalledOnThisNvr);
            }
            catch (VapixException e)
            {
                Log.Warn($"Failed to prepare storage on NVR: {nonCameraSpecificNvrInformation.NvrDevice}." + $" {e}");

                return CreateFailedInstallResults(camerasToBeInstalledOnThisNvr);
            }

            return result;
        }

        /// <summary>
        /// If device creation returns false, no share is attempted and a FailedStorageInfo is
        /// returned. Otherwise a share named by the serial is added.
        /// </summary>
        private async Task<IStorageInformation> CreateDeviceAndShareAsync(NvrDeviceStorageInfo nvrStorageInfo, string serial, CancellationToken ct)
        {
            var nvrDevice = nvrStorageInfo.NvrDevice;

            var deviceCreated = await nvrStorageService.CreateStorageDeviceAsync(nvrDevice, serial, ct);
            if (!deviceCreated)
            {
                Log.Warn($"Failed to create NVR device on {nvrDevice}");
                return new FailedStorageInfo("Storage setup failed.");
            }

            return await CreateShareAsync(nvrStorageInfo, serial, DefaultTemporaryQuotaSize, ct);
        }

        /// <summary>
        /// If the listing throws NvrException, a FailedStorageInfo is returned. With no share whose
        /// MAC matches the storage device, a new share is created using the MAC where the create
        /// path uses the serial. If several match, only the first is updated.
        /// </summary>
        private async Task<IStorageInformation> UpdateDeviceAndShareAsync(NvrDeviceStorageInfo nvrDeviceStorageInfo, int quota, CancellationToken ct)
        {
            var nvrDevice = nvrDeviceStorageInfo.NvrDevice;
            NvrListedNetworkShareInfo existingShare;
            try
            {
                var nvrListedNetworkShareInfo = await nvrStorageService.ListSharesAsync(nvrDevice, ct);

                existingShare = nvrListedNetworkShareInfo.FirstOrDefault(share => share.MacAddress == nvrDeviceStorageInfo.NvrStorageDevice.MacAddress);
            }
            catch (NvrException exception)
            {
                return new FailedStorageInfo($"Failed to list shares on NVR: {nvrDevice}. {exception}.");
            }

            if (existingShare == null)
            {
                return await CreateShareAsync(nvrDeviceStorageInfo, nvrDeviceStorageInfo.NvrStorageDevice.MacAddress, quota, ct);
            }

            var updatedShare = await UpdateShareAsync(nvrDeviceStorageInfo, existingShare, quota, ct);
            // The cast gives both operands of ?? one type. A null from UpdateShareAsync becomes a
            // FailedStorageInfo.
            return (IStorageInformation)updatedShare ?? new FailedStorageInfo($"Failed to update share on NVR: {nvrDevice}.");
        }

        /// <summary>
        /// Each call makes a new password of 32 hex digits from a Guid in "N" format. The user name
        /// is passed as null, and the one the NVR returns in the share is used. The password is the
        /// locally generated one, and the address is the NVR's cached connection address.
        /// </summary>
        private async Task<IStorageInformation> CreateShareAsync(NvrDeviceStorageInfo nvrStorageInfo, string serial, int quota, CancellationToken ct)
        {
            var sharePassword = Guid.NewGuid().ToString("N", CultureInfo.InvariantCulture);
            var nvrParameters = new NvrNetworkShareParameters(serial, quota, "Created by Camera Companion Classic", null, sharePassword);

            try
            {
                var share = await nvrStorageService.AddShareAsync(nvrStorageInfo.NvrDevice, nvrParameters, ct);
                var cameraConnectionInfo = await deviceConnectionInfoCache.GetAsync(nvrStorageInfo.NvrDevice);

                return new NvrShareStorageInfo(nvrStorageInfo.NvrDevice, nvrStorageInfo.Name, new NetworkShareInfo(shareNameSetting.Value, cameraConnectionInfo.Address, share.SharePath, share.UserName, sharePassword));

            }
            catch (NvrException exception)
            {
                return new FailedStorageInfo($"Failed to create share on NVR: {nvrStorageInfo.NvrDevice}. {exception}.");
            }
        }

        /// <summary>
        /// Returns null when the update fails or throws, so a password the recorder did not
        /// accept is never handed back.
        /// </summary>
        private async Task<NvrShareStorageInfo> UpdateShareAsync(NvrDeviceStorageInfo nvrDeviceStorageInfo, NvrListedNetworkShareInfo existingShare, int quota, CancellationToken ct)
        {
            // Every update sets a new password, while the share's path and user name stay as
            // listed on the NVR.
            var sharePassword = Guid.NewGuid().ToString("N", CultureInfo.InvariantCulture);
            var nvrParameters = new NvrNetworkShareParameters(existingShare.MacAddress, quota, null, existingShare.UserName, sharePassword); // Call with existing parameters for name and userName

            var nvrDevice = nvrDeviceStorageInfo.NvrDevice;

            try
            {
                var success = await nvrStorageService.UpdateShareAsync(nvrDeviceStorageInfo.NvrDevice, nvrParameters, ct);
                // A false result and an NvrException are handled alike: a warning is logged and
                // null is returned.
                if (!success)
                {
                    Log.Warn($"Failed to update share: {existingShare.MacAddress} on NVR {nvrDevice}.");
                    return null;
                }
            }
            catch (NvrException exception)
            {
                Log.Warn($"Failed to update share: {existingShare.MacAddress} on NVR {nvrDevice}. {exception}");
                return null;
            }

            // This lookup runs only after a successful update and sits outside the try, so its
            // exceptions reach the caller.
            var cameraConnectionInfo = await deviceConnectionInfoCache.GetAsync(nvrDevice);
            var address = cameraConnectionInfo.Address;

            return new NvrShareStorageInfo(nvrDeviceStorageInfo.NvrDevice, nvrDeviceStorageInfo.Name, new NetworkShareInfo(shareNameSetting.Value, address, existingShare.Path, existingShare.UserName, sharePassword));
        }
    }
}
