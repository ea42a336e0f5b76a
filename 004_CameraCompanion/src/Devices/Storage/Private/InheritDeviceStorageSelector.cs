/*
 * Lets every camera on a device inherit the storage its existing recording rules already use. It
 * collects the disks named by V1 or V2 record-to-local-storage actions and gives up when one of
 * them is an SD card while the device has more than one SD card. Otherwise it builds storage
 * information once from the first used disk and the first camera, then assigns that same instance
 * to all cameras. A network share disk needs a bound share path, and without one the cameras get
 * unconfigured storage. Any other disk becomes inherited SD card storage.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Logging;
using Axis.Vapix.ActionRules;
using Axis.Vapix.ActionRules.Actions.V1;
using Axis.Vapix.ActionRules.Actions.V2;
using Axis.Vapix.Disks;
using CameraCompanion.Devices.Storage.Disks;
using CameraCompanion.Devices.Storage.NetworkStorage;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;
using CameraCompanion.Devices.Storage.SDCard;
using CameraCompanion.SetupWizard;

namespace CameraCompanion.Devices.Storage.Private
{
    internal class InheritDeviceStorageSelector : StorageSelectorPlugin
    {
        private readonly INetworkShareService networkShareService;
        private readonly INvrIdentifier nvrIdentifier;

        public InheritDeviceStorageSelector(INetworkShareService networkShareService, 
                                            INvrIdentifier nvrIdentifier)
        {
            this.networkShareService = networkShareService;
            this.nvrIdentifier = nvrIdentifier;
        }

        public override StorageTypePriority Priority => StorageTypePriority.InheritStorage;


        public override async Task SetStorageInformationAsync(IEnumerable<WizardCamera> camerasOnDevice, IReadOnlyList<ActionRule> actionRules, IReadOnlyList<Disk> disks, CancellationToken ct)
        {
            var uniqueDisksInUse = GetUniqueDisksInUse(actionRules, disks);
            // Example: rules record to one SD card on a device with two SD cards, so both checks
            // pass and no camera is assigned anything.
            if (DeviceUsesSdCards(uniqueDisksInUse) && DeviceHasMultipleSdCards(disks))
            {
                return;
            }

            // First is by order of the disks list, not by rule order.
            var firstUsedDisk = uniqueDisksInUse.FirstOrDefault();
            if (firstUsedDisk is null) { return; }

            // camerasOnDevice must hold at least one camera, since First throws on an empty
            // sequence.
            var camera = camerasOnDevice.First();
            var storageInformation = await DetermineStorageInformationAsync(camera, firstUsedDisk, ct);

            // Every camera receives the same object, so changing it through one camera affects all
            // of them.
            foreach (var cam in camerasOnDevice)
            {
                cam.StorageInformation = storageInformation;
            }
        }

        private async Task<IStorageInformation> DetermineStorageInformationAsync(WizardCamera camera, Disk firstUsedDisk, CancellationToken ct)
        {
            // Any disk that is not a network share ends up as inherited SD card storage.
            if (firstUsedDisk.IsNetworkShare)
            {
                var sharePath = await RetrieveNetworkSharePathAsync(camera, ct);
                // Null covers both an unbound share and a storage error while listing shares.
                if (sharePath is null)
                {
                    return new UnconfiguredStorageInformation();
                }

                var isCompanionRecorderDevice = nvrIdentifier.IsCompanionRecorderSharePath(sharePath, camera.SerialNumber);
                return new InheritNetworkShareStorageInformation(sharePath, firstUsedDisk, camera.SerialNumber, isCompanionRecorderDevice);
            }

            return new InheritSdCardStorageInformation(firstUsedDisk);
        }

        private static bool DeviceUsesSdCards(IEnumerable<Disk> uniqueDisksInUse)
        {
            return uniqueDisksInUse.Any(d => d.IsSDCard);
        }

        private static bool DeviceHasMultipleSdCards(IReadOnlyList<Disk> disks)
        {
            return disks.Count(d => d.IsSDCard) > 1;
        }

        /// <summary>
        /// The result is a lazy query, so it runs again for each enumeration, as with Any and
        /// FirstOrDefault above. A disk is yielded once for each entry in disks, however many rules
        /// reference it.
        /// </summary>
        private static IEnumerable<Disk> GetUniqueDisksInUse(IReadOnlyList<ActionRule> actionRules, IReadOnlyList<Disk> disks)
        {
            var legacyActionRules = actionRules.Select(actionRule => actionRule.Action)
                                               .OfType<RecordToLocalStorage>()
                                               .Select(action => action.StorageId);

            var newActionRules = actionRules.Select(actionRule => actionRule.Action)
                                            .OfType<RecordToLocalStorageUnlimited>()
                                            .Select(action => action.StorageId);

            return disks.Where(d => legacyActionRules.Contains(d.Id) || newActionRules.Contains(d.Id));
        }

        private async Task<string> RetrieveNetworkSharePathAsync(WizardCamera camera, CancellationToken ct)
        {
            Log.Info("Retrieve the network share path from {0}", camera);

            try
            {
                var networkShares = await networkShareService.ListNetworkSharesAsync(camera.ToDevice(), ct);
                // Unbound shares are skipped. If none is bound, the method returns null.
                var boundNetworkShare = networkShares.FirstOrDefault(s => s.IsBound);

                if (boundNetworkShare != null)
                {
                    Log.Info("Network share path found on {0}", camera);
                    return boundNetworkShare.Path;
                }

                Log.Info("Network share path not found as the share is not bound on {0}", camera);
                return null;
            }
            catch (DeviceDiskException)
            {
                Log.Info($"Unable to retrieve network shares due to storage error on camera {camera}");
                return null;
            }
        }
    }
}
