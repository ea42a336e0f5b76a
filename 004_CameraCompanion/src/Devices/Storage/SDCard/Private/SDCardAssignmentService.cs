/*
 * Spreads the cameras of one multi-source device over the device's assignable SD cards.
 * AssignSDCardsAsync reads the video source count and counts how many sources already record to
 * each usable card according to their scheduled action rules. It then caps the total by the share
 * of cards that are usable and gives each wizard camera the least used card until that cap is
 * reached. AssignSDCards does the same balancing for existing cameras, appending each unassigned
 * camera to a storage configuration group below the per-card limit.
 */
using CameraCompanion.Devices.Storage.Private;
using CameraCompanion.Recordings.Schedules;
using CameraCompanion.SetupWizard;
using CameraCompanion.Wrappers.Vapix.Param;

using Axis.Core.Logging;
using Axis.Vapix;
using Axis.Vapix.ActionRules;
using Axis.Vapix.Disks;
using Axis.Vapix.Parameters;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Storage.SDCard.Private
{
    internal class SDCardAssignmentService : ISDCardAssignmentService
    {
        private readonly IScheduledRecordingService scheduledRecordingService;
        private readonly IParamClientWrapper paramClientWrapper;

        public SDCardAssignmentService(
            IScheduledRecordingService scheduledRecordingService,
            IParamClientWrapper paramClientWrapper)
        {
            this.scheduledRecordingService = scheduledRecordingService;
            this.paramClientWrapper = paramClientWrapper;
        }

        public async Task AssignSDCardsAsync(
            IEnumerable<Disk> disks,
            IEnumerable<WizardCamera> camerasWithSameSerial,
            IEnumerable<ActionRule> deviceActionRules,
            CancellationToken ct)
        {
            var sdCards = disks.Where(d => d.IsSDCard).ToList();
            var usableSDCards = sdCards.Where(d => d.IsAssignableSDCard()).ToList();

            // With no assignable card nothing is changed, so the cameras' storage information is
            // left untouched.
            if (!usableSDCards.Any())
            {
                return;
            }

            // Device-wide facts are read from the first camera, so past this point the sequence
            // must not be empty; First throws on an empty one.
            var firstWizardCamera = camerasWithSameSerial.First();
            var sourceCount = await GetNumberOfVideoSourcesAsync(firstWizardCamera.ToDevice(), ct);

            var sdCardUsage = await GetNumberOfCamerasForEachSdCardAsync(
                usableSDCards,
                firstWizardCamera.IsMultiplePortDevice,
                firstWizardCamera.IsMultipleViewDevice,
                deviceActionRules,
                sourceCount,
                firstWizardCamera.SerialNumber);

            var maximumAllowedCameras = MaximumAllowedCameras(sdCards, sourceCount, usableSDCards);

            AssignCamerasToDisks(camerasWithSameSerial, sdCardUsage, maximumAllowedCameras);
        }

        public void AssignSDCards(IDictionary<StorageConfiguration, IList<Cameras.Camera>> storageConfigurations, IEnumerable<Cameras.Camera> camerasSameSerial, int maximumCamerasOnCard)
        {
            var cameraList = storageConfigurations.Values.SelectMany(cameraList => cameraList);

            // Cameras already in some group are removed, and the rest are taken in video source
            // order.
            var camerasLeftToBeAssigned = camerasSameSerial.Except(cameraList)
                                          .OrderBy(cam => cam.VideoSourceIndex)
                                          .ToList();

            // The query is lazy and runs again on each Any and First call, so every camera sees
            // updated counts: groups that can be repaired automatically come first, then the
            // smallest, and a group drops out once it reaches maximumCamerasOnCard.
            var configurationGroups = storageConfigurations.Where(kv => kv.Value.Count < maximumCamerasOnCard)
                                                           .OrderByDescending(kv => kv.Key.CanBeRepairedAutomatically())
                                                           .ThenBy(kv => kv.Value.Count)
                                                           .Select(kv => kv.Value);

            foreach (var cameraToBeAssigned in camerasLeftToBeAssigned)
            {
                if (!configurationGroups.Any())
                {
                    // When every group is full the remaining cameras are left unassigned.
                    return;
                }

                configurationGroups.First().Add(cameraToBeAssigned);
            }
        }

        private static int MaximumAllowedCameras(IEnumerable<Disk> sdCards, int sourceCount, IEnumerable<Disk> usableSDCards)
        {
            var sdCardCount = usableSDCards.Count();
            var maximumAllowedCameras = sourceCount;

            // If some of the sd cards are in cameras that we cannot assign sd cards to,
            // we might need the assigned sd cards to store the schedules for more cameras than we would initially have planned.
            if (sdCardCount < sdCards.Count())
            {
                // Example: 4 sources and 3 SD cards, of which 2 are usable, give a ratio of 2/3
                // and a limit of ceil(2.67) = 3 cameras.
                var ratio = (float)sdCardCount / sdCards.Count();
                maximumAllowedCameras = (int)Math.Ceiling(sourceCount * ratio);
            }

            return maximumAllowedCameras;
        }

        private async Task<Dictionary<Disk, int>> GetNumberOfCamerasForEachSdCardAsync(IEnumerable<Disk> usableSDCards, bool isMultiplePortDevice, bool isMultipleViewDevice, IEnumerable<ActionRule> deviceActionRules, int sourceCount, string serialNumber)
        {
            var sdCardUsage = new Dictionary<Disk, int>();

            foreach (var sdCard in usableSDCards)
            {
                // Every usable card starts at zero so GetDiskWithLowestUsage can choose it even if
                // no schedule uses it.
                sdCardUsage[sdCard] = 0; // Init.
            }

            // By counting how many cameras that uses every sd card with its current schedule.
            // We can easier maintain he distribution of cameras on sd cards.
            for (uint sourceIndex = 0; sourceIndex < sourceCount; sourceIndex++)
            {
                var recordConfigurations = await scheduledRecordingService.ParseToRecordConfigurationsAsync(serialNumber, deviceActionRules, sourceIndex, isMultiplePortDevice, isMultipleViewDevice);
                // A source counts for at most one card, the first usable card its schedule records
                // to; sources recording elsewhere or not at all are not counted.
                var usedDisk = TryGetFirstUsableSDDisk(usableSDCards, recordConfigurations);
                if (usedDisk is object)
                {
                    sdCardUsage[usedDisk] += 1; // Increment
                }
            }

            return sdCardUsage;
        }

        private static Disk TryGetFirstUsableSDDisk(IEnumerable<Disk> usableSDCards, IEnumerable<ScheduledRecordConfiguration> configurations)
        {
            foreach (var scheduledRecordConfiguration in configurations)
            {
                // Configurations are checked in order and the first whose StorageId matches a
                // usable card wins; the result is null if none do.
                var disk = usableSDCards.FirstOrDefault(d => d.Id == scheduledRecordConfiguration.StorageId);
                if (disk is object)
                {
                    return disk;
                }
            }
            return null;
        }

        private static void AssignCamerasToDisks(IEnumerable<WizardCamera> camerasWithSameSerial, Dictionary<Disk, int> sdCardUsage, int maximumAllowedCameras)
        {
            foreach (var wizardCamera in camerasWithSameSerial)
            {
                // The cap applies to the total, including cards already used by existing
                // schedules. Example: a limit of 3 with usage A=1, B=0 lets two cameras be
                // assigned, first to B and then to whichever card at 1 is met first, and stops
                // before the third.
                if (maximumAllowedCameras <= sdCardUsage.Values.Sum())
                {
                    return;
                }

                // Try to assign a sd card to the camera.
                var disk = GetDiskWithLowestUsage(sdCardUsage);
                wizardCamera.StorageInformation = new SdCardStorageInformation(disk);

                // Assign the camera to the sd card.
                sdCardUsage[disk] += 1;
            }
        }

        private static Disk GetDiskWithLowestUsage(Dictionary<Disk, int> sdCardUsage)
        {
            // Ties keep the card encountered first, since only a strictly lower usage replaces the
            // current minimum; an empty dictionary yields null.
            var diskUsage = -1; // Start as invalid.
            Disk disk = null;
            foreach (var key in sdCardUsage.Keys)
            {
                var usage = sdCardUsage[key];

                if (usage == 0)
                {
                    // Early out if any sd card have zero usage.
                    return key;
                }

                if (diskUsage < 0 || usage < diskUsage)
                {
                    // Save the current minimum.
                    diskUsage = usage;
                    disk = key;
                }
            }
            return disk;
        }

        private async Task<int> GetNumberOfVideoSourcesAsync(Device device, CancellationToken ct)
        {
            try
            {
                var parameterList = await paramClientWrapper.GetParametersAsync(device, new[] { ImageSource.NbrOfSources }, ct);
                // A non-numeric, zero or negative count is turned into a VapixException, which the
                // catch below logs and rethrows to the caller.
                if (int.TryParse(parameterList[ImageSource.NbrOfSources], out int count) && count > 0)
                {
                    return count;
                }
                else
                {
                    var message = FormattableString.Invariant($"Invalid video source count: {ImageSource.NbrOfSources}.");
                    Log.Error(message);
                    throw new VapixException(message, null);
                }
            }
            catch (VapixException e)
            {
                // Errors are logged with the device and rethrown unchanged, so AssignSDCardsAsync
                // fails before any camera is assigned.
                Log.Error($"Failed to get number of video sources from {device}. {e}");
                throw;
            }
        }
    }
}
