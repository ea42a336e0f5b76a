/*
 * Storage selector plugin at SD card priority that assigns SD card storage information to wizard
 * cameras. If the disks include no assignable SD card, the cameras are left untouched. With
 * several SD cards, the assignment service decides which camera gets which. Otherwise every camera
 * on the device gets the single assignable card.
 */
using Axis.Vapix.ActionRules;
using Axis.Vapix.Disks;
using CameraCompanion.Devices.Storage;
using CameraCompanion.Devices.Storage.Private;
using CameraCompanion.SetupWizard;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Storage.SDCard
{
    internal class SdCardStorageSelector : StorageSelectorPlugin
    {
        private readonly ISDCardAssignmentService sdCardAssignmentService;

        public SdCardStorageSelector(ISDCardAssignmentService sdCardAssignmentService)
        {
            this.sdCardAssignmentService = sdCardAssignmentService;
        }
        public override StorageTypePriority Priority => StorageTypePriority.SdCard;

        public override async Task SetStorageInformationAsync(
            IEnumerable<WizardCamera> camerasOnDevice,
            IReadOnlyList<ActionRule> actionRules,
            IReadOnlyList<Disk> disks,
            CancellationToken ct)
        {
            // Only cards passing DiskExtensions.IsAssignableSDCard are candidates for the
            // single-card path.
            var supportedSdCards = disks
                .Where(d => DiskExtensions.IsAssignableSDCard(d))
                .ToList();

            if (!supportedSdCards.Any())
            {
                return;
            }

            // This counts every SD card, not only the assignable ones. Two cards with one
            // assignable still go to the assignment service, which receives the full disk list.
            if (disks.Count(d => d.IsSDCard) > 1)
            {
                /* When there are multiple SD cards determine which cameras should use which SD card.
                 */
                await DetermineSDCardsToUseAsync(disks, camerasOnDevice, actionRules, ct);
            }
            else
            {
                foreach (var camera in camerasOnDevice)
                {
                    // Each camera gets its own information object, but all of them wrap the same
                    // first assignable disk.
                    camera.StorageInformation = new SdCardStorageInformation(supportedSdCards.First());
                }
            }
        }

        private async Task DetermineSDCardsToUseAsync(
            IEnumerable<Disk> disks,
            IEnumerable<WizardCamera> camerasOnDevice,
            IEnumerable<ActionRule> deviceActionRules,
            CancellationToken ct)
        {
            try
            {
                // A VapixException from the assignment is only logged. Cameras may then be left
                // without SD storage information.
                await this.sdCardAssignmentService.AssignSDCardsAsync(
                    disks,
                    camerasOnDevice,
                    deviceActionRules,
                    ct
                );
            }
            catch (Axis.Vapix.VapixException exception)
            {
                Axis.Core.Logging.Log.Warn(
                    $"Failed to assign SD cards to cameras {exception}"
                );
            }
        }
    }
}
