/*
 * Changes the encryption passphrase on a device's SD cards that have encryption enabled. The disks
 * are listed first, then each matching card gets the change call in sequence. A VapixException on
 * one disk is logged and the loop continues with the next. A VapixException or DeviceDiskException
 * escaping from listing is logged and not rethrown, so callers see no error from these failures.
 * None of the calls can be cancelled.
 */
using CameraCompanion.Devices.Storage.Disks;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Threading.Tasks;
using CameraCompanion.Wrappers.Vapix.Disks;
using CameraCompanion.Cameras;
using Axis.Vapix;
using Axis.Vapix.Disks;
using static Axis.Core.Contracts.Parameter;

namespace CameraCompanion.Devices.Storage.SDCard.Private
{
    internal class SDCardEncryptionPasswordChanger : ISDCardEncryptionPasswordChanger
    {
        private readonly IDiskClientWrapper diskClientWrapper;

        public SDCardEncryptionPasswordChanger(IDiskClientWrapper diskClientWrapper)
        {
            this.diskClientWrapper = diskClientWrapper;
        }

        /// <summary>
        /// Changes the password for all encrypted SD Cards on the device
        /// </summary>
        public async Task ChangePasswordAsync(Device device, String oldPassphrase, String newPassphrase)
        {
            // All three arguments must be non-null. Empty passphrases are not rejected here.
            RequiresNotNull(device);
            RequiresNotNull(oldPassphrase);
            RequiresNotNull(newPassphrase);

            try
            {
                // The result is a lazy filter over the listed disks, evaluated when the foreach
                // below enumerates it.
                var encryptedSDCards = await this.GetEncryptedSDCardsAsync(device);

                await ChangeDiskEncryptionPasswordAsync(device, oldPassphrase, newPassphrase, encryptedSDCards);
            }
            catch (VapixException e)
            {
                Axis.Core.Logging.Log.Error($"Change SD card encryption password failed for device {device}, {e}");
            }
            catch (DeviceDiskException e)
            {
                Axis.Core.Logging.Log.Error($"Change SD card encryption password failed for device {device}, {e}");
            }
        }

        private async Task ChangeDiskEncryptionPasswordAsync(Device device, String oldPassword, String newPassword, IEnumerable<Disk> disks)
        {
            foreach (var disk in disks)
            {
                try
                {
                    // A failure here affects only this disk. Cards already changed keep the new
                    // passphrase.
                    await this.diskClientWrapper.ChangeEncryptionPassphraseAsync(device, disk.Id, oldPassword, newPassword, System.Threading.CancellationToken.None);
                }
                catch (VapixException e)
                {
                    Axis.Core.Logging.Log.Error($"Change SD card encryption password failed for device {device}," +
                         $"disk id {disk.Id}, {e}");
                }
            }
        }
        /// <summary>
        /// Only disks that are SD cards with encryption enabled are yielded.
        /// </summary>
        private async Task<IEnumerable<Disk>> GetEncryptedSDCardsAsync(Device device)
        {
            return (await this.diskClientWrapper.ListDisksAsync(device, System.Threading.CancellationToken.None)).Where(disk => disk.IsSDCard 
                                                                                      && disk.IsEncryptionEnabled);
        }
    }
}
