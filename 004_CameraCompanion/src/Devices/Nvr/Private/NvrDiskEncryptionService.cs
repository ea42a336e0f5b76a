/*
 * Makes sure the NVR disk with Id "HDD_DISK" ends up encrypted with the given password and
 * mounted, and returns false when that could not be done. If the "disk-management" API is absent,
 * nothing is done and the method reports success. Otherwise it lists the disks and then takes one
 * of three actions. An encrypted disk that is still detecting its file system is only mounted. An
 * unencrypted disk whose capabilities allow it is encrypted, which means unmounting it, enabling
 * encryption, reformatting as ext4 and mounting it. An encrypted disk whose status is not Ok has
 * encryption disabled and re-enabled with the password, then is mounted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix;
using Axis.Vapix.Disks;
using CameraCompanion.Devices.Api;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Devices.Storage.Disks;
using CameraCompanion.Wrappers.Vapix.Disks;

namespace CameraCompanion.Devices.Nvr.Private
{
    internal sealed class NvrDiskEncryptionService : INvrDiskEncryptionService
    {
        private readonly IApiService apiService;
        private readonly IDiskClientWrapper diskClientWrapper;

        public NvrDiskEncryptionService(
            IApiService apiService,
            IDiskClientWrapper diskClientWrapper)
        {
            this.apiService = apiService;
            this.diskClientWrapper = diskClientWrapper;
        }

        /// <summary>
        /// Returns true when the API is missing, after the mount-only case, or after the steps
        /// below finish. Returns false when the disk cannot be found or a non-fatal exception
        /// occurs anywhere in the sequence.
        /// </summary>
        public async Task<bool> EncryptDiskIfNeededAsync(Device device, string diskPassword, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));

            try
            {
                if (!await SupportsDiskManagementCgiAsync(device, ct))
                {
                    return true;
                }

                var disk = await GetDiskAsync(device, ct);
                if (disk == null)
                {
                    Log.Warn($"Failed to enable disk encryption on {device}. Failed to get disk.");
                    return false;
                }

                // This case returns right after mounting, so the capability check and
                // reconfiguration below are skipped.
                if (disk.IsDiskEncrypted && disk.Status == DiskStatus.DetectingFileSystem)
                {
                    Log.Debug("Disk is encrypted but not mounted, mount it.");
                    await diskClientWrapper.MountDiskAsync(device, disk.Id, ct);
                    return true;
                }

                // The disk object is the snapshot taken before any change. If an unencrypted disk
                // is encrypted here, DiskNeedsToBeConfigured still sees it as unencrypted and
                // returns false, so it is not reconfigured in the same call.
                if (await ShouldEncryptDiskAsync(device, disk, ct))
                {
                    await EncryptDiskAsync(device, disk, diskPassword, ct);
                }

                if (DiskNeedsToBeConfigured(device, disk))
                {
                    await diskClientWrapper.DisableEncryptionAsync(device, disk.Id, ct);
                    await diskClientWrapper.EnableEncryptionAsync(device, disk.Id, diskPassword, ct);
                    await diskClientWrapper.MountDiskAsync(device, disk.Id, ct);
                }
            }
            catch (Exception ex) when (ex.IsNotFatal())
            {
                Log.Warn($"Error when trying to enable disk encryption on {device}. " +
                         "If disk is already encrypted it may need to be manually mounted or decrypted on the device website.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// A failure to read capabilities is logged and treated as "do not encrypt", so the caller
        /// continues instead of failing.
        /// </summary>
        private async Task<bool> ShouldEncryptDiskAsync(Device device, Disk disk, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));

            try
            {
                var capabilities = await diskClientWrapper.GetCapabilitiesAsync(device, disk.Id, ct);
                if (capabilities.IsEncryptionSupported)
                {
                    return !disk.IsDiskEncrypted;
                }
            }
            catch (Exception ex) when (ex.IsNotFatal())
            {
                Log.Warn($"Failed to determine if disk encryption should be enabled: {device}. {ex}");
            }

            return false;
        }

        /// <summary>
        /// A disk that is not encrypted or has status Ok gives false. Status KeyNotSet gives true
        /// with an info log. Any other status of an encrypted disk gives true with a warning.
        /// </summary>
        private static bool DiskNeedsToBeConfigured(Device device, Disk disk)
        {
            Parameter.RequiresNotNull(device, nameof(device));

            try
            {
                if (!disk.IsDiskEncrypted || disk.Status == DiskStatus.Ok)
                {
                    return false;
                }

                if (disk.Status == DiskStatus.KeyNotSet)
                {
                    Log.Info($"Disk encryption passphrase is missing on: {device}");
                    return true;
                }

                Log.Warn($"Disk needs to be configured. Disk on {device} is encrypted with status: {disk.Status}.");
                return true;
            }
            catch (VapixException ex)
            {
                Log.Warn($"Failed to determine whether disk needs to be configured on device: {device}. {ex}");
            }

            // Reached only after a VapixException, and counts that uncertainty as needing
            // configuration.
            return true;
        }

        private async Task<Disk> GetDiskAsync(Device device, CancellationToken ct)
        {
            IEnumerable<Disk> disks;
            try
            {
                // Only DeviceDiskException is turned into a null result here; other exceptions
                // reach the outer handler in EncryptDiskIfNeededAsync and become false.
                disks = await diskClientWrapper.ListDisksAsync(device, ProductType.PritaRo, ct);
            }
            catch (DeviceDiskException ex)
            {
                Log.Warn($"Error when listing disks on {device}. {ex}");
                return null;
            }

            if (TryGetHddDisk(disks, out var disk))
            {
                return disk;
            }

            Log.Warn($"Failed to get expected disk information from {device}");
            return null;
        }

        private static bool TryGetHddDisk(IEnumerable<Disk> disks,
            out Disk disk)
        {
            // No matching disk gives null. More than one matching disk makes SingleOrDefault
            // throw, which the caller's outer handler turns into false.
            disk = disks.SingleOrDefault(d => d.Id == "HDD_DISK");
            return disk != null;
        }

        private async Task EncryptDiskAsync(Device device, Disk disk, string diskPassword, CancellationToken ct)
        {
            // Only a disk with status Ok is unmounted first; if unmounting fails, the failure is
            // logged and encryption still goes ahead.
            if (disk.Status == DiskStatus.Ok)
            {
                try
                {
                    await diskClientWrapper.UnmountDiskAsync(device, disk.Id, ct);
                }
                catch (VapixException ex)
                {
                    Log.Warn($"Failed to un-mount disk on device: {device}. {ex}.");
                }
            }

            // Encryption is enabled before formatting, and the disk is mounted last; a failure in
            // any of these three steps reaches the caller's outer handler.
            await diskClientWrapper.EnableEncryptionAsync(device, disk.Id, diskPassword, ct);
            await diskClientWrapper.FormatDiskAsync(device, disk.Id, DiskFileSystem.Ext4, ct);
            await diskClientWrapper.MountDiskAsync(device, disk.Id, ct);
        }

        private async Task<bool> SupportsDiskManagementCgiAsync(Device device, CancellationToken ct)
        {
            // A null minimum version is passed, so the version of the disk-management API is not
            // checked.
            return await apiService.IsApiAvailableAsync(device, "disk-management", ct, null);
        }
    }
}
