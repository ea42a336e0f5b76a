/*
 * Brings each SD card's encryption in line with the requested action. RunAsync reads the cached
 * disk list for the device and keeps only SD cards. It then asks for the action. Enable encrypts
 * every encryptable card that is not yet encrypted, Disable decrypts every encryptable card that
 * is encrypted, and any other action does nothing. Cards are handled one at a time, without
 * cancellation.
 */
using Axis.Vapix.Disks;
using CameraCompanion.Configuration.Operations;
using CameraCompanion.Devices.Storage.Disks;
using CameraCompanion.Devices.Storage.Private.Configuration.SDCard.Encryption;
using CameraCompanion.Properties;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Storage.Private
{
    internal class SDCardEncryptionOperation : ISDCardEncryptionOperation
    {
        private readonly ISDCardEncryptionActionGetter sdCardEncryptionActionGetter;
        private readonly ISDCardEncryptionService sdCardEncryptionService;
        private readonly IDiskCache diskCache;

        public SDCardEncryptionOperation(ISDCardEncryptionActionGetter sdCardEncryptionActionGetter, ISDCardEncryptionService sdCardEncryptionService, IDiskCache diskCache)
        {
            this.sdCardEncryptionActionGetter = sdCardEncryptionActionGetter;
            this.sdCardEncryptionService = sdCardEncryptionService;
            this.diskCache = diskCache;
        }

        public string Description => Resources.ConfigurationProgress_Encrypting;

        public async Task RunAsync(Device device)
        {
            var sdDisks = await GetSDCardDisksAsync(device.SerialNumber).ConfigureAwait(continueOnCapturedContext: false);
            await EncryptOrDecryptSDCardsIfNeededAsync(device, sdDisks).ConfigureAwait(continueOnCapturedContext: false);
        }

        private async Task<IEnumerable<Disk>> GetSDCardDisksAsync(string serialNumber)
        {
            // The filter is lazy, so the cache result is scanned again each time the sequence is
            // enumerated in the loops below.
            return (await diskCache.GetDiskInfoAsync(serialNumber).ConfigureAwait(continueOnCapturedContext: false)).Disks.Where(disk => disk.IsSDCard);
        }

        private async Task EncryptOrDecryptSDCardsIfNeededAsync(Device device, IEnumerable<Disk> sdDisks)
        {
            // The action is read only after the disk list is fetched.
            var encryptionAction = sdCardEncryptionActionGetter.GetSDCardEncryptionAction();
            if (encryptionAction == EncryptionAction.Enable)
            {
                foreach (var sdDisk in sdDisks.Where(disk => disk.IsEncryptable() && !disk.IsDiskEncrypted))
                {
                    // Each call is awaited before the next one starts, so an exception stops the
                    // remaining cards from being processed.
                    await sdCardEncryptionService.EnableSDCardEncryptionAsync(device, sdDisk.Id, CancellationToken.None).ConfigureAwait(continueOnCapturedContext: false);
                }
            }
            else if (encryptionAction == EncryptionAction.Disable)
            {
                foreach (var sdDisk in sdDisks.Where(disk => disk.IsEncryptable() && disk.IsDiskEncrypted))
                {
                    await sdCardEncryptionService.DisableSDCardEncryptionAsync(device, sdDisk.Id, CancellationToken.None).ConfigureAwait(continueOnCapturedContext: false);
                }
            }
        }
    }
}
