using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix;
using Axis.Vapix.Disks;
using CameraCompanion.Devices.Storage.SDCard;
using CameraCompanion.Wrappers.Vapix.Disks;

namespace CameraCompanion.SetupWizard.InstallCameras.Private
{
    /// <summary>
    /// Sets up the SD card chosen as storage in the wizard (<see cref="SdCardStorageInformation"/>;
    /// a card whose recordings are inherited is left as it is): a card not yet in EXT4 is unmounted
    /// and formatted to EXT4, an encrypted card is encrypted again under the new password (the
    /// passphrase that the password change keeps in step with the device password), and every
    /// card ends up mounted.
    /// </summary>
    internal class DiskInstallation : IDiskInstallation
    {
        private readonly IDiskClientWrapper diskClientWrapper;

        public DiskInstallation(IDiskClientWrapper diskClientWrapper)
        {
            this.diskClientWrapper = diskClientWrapper;
        }

        public async Task InstallDisksAsync(IEnumerable<InstallCamera> camerasSameSerial, string password, CancellationToken ct)
        {
            Parameter.RequiresNotNull(camerasSameSerial);

            // The sensors of a multi sensor camera share one device, so each card is set up once.
            var cards = camerasSameSerial
                .Where(camera => camera.StorageInformation is SdCardStorageInformation)
                .GroupBy(camera => ((SdCardStorageInformation)camera.StorageInformation).DiskId)
                .Select(group => group.First());

            foreach (var camera in cards)
            {
                var sdDisk = ((SdCardStorageInformation)camera.StorageInformation).SdDisk;
                var device = camera.ToDevice();
                try
                {
                    if (sdDisk.IsDiskEncrypted || sdDisk.FileSystem != DiskFileSystem.Ext4)
                    {
                        if (sdDisk.Status == DiskStatus.Mounted)
                        {
                            await diskClientWrapper.UnmountDiskAsync(device, sdDisk.Id, ct);
                        }

                        if (sdDisk.IsDiskEncrypted)
                        {
                            await diskClientWrapper.EnableEncryptionAsync(device, sdDisk.Id, password, ct);
                        }

                        Log.Info("Formatting {0} on {1}", sdDisk.Id, camera);
                        await diskClientWrapper.FormatDiskAsync(device, sdDisk.Id, DiskFileSystem.Ext4, ct);
                    }

                    await diskClientWrapper.MountDiskAsync(device, sdDisk.Id, ct);
                }
                catch (VapixException e)
                {
                    throw new CameraInstallException(FormattableString.Invariant($"Failed to install SD card on {camera}"), CameraInstallStatus.SDCardInstallationError, e);
                }
            }
        }
    }
}
