/*
 * Works out which storage each camera records to. A camera's storage comes from the stream storage
 * resolver when that returns one. Otherwise it comes from the cached disk matching the storage id
 * parsed from the camera's record action rules. An SD card becomes local storage, and any other
 * disk becomes network storage built from the cached share of the camera's serial number, flagged
 * as a recorder when the share path matches the companion recorder path. Database health is the
 * inverse of the cached storage error flag for that camera and disk.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using Axis.Vapix.ActionRules;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Storage.Disks;
using CameraCompanion.Devices.Storage.NetworkStorage.ListShares;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;
using CameraCompanion.Devices.Storage.Private.StorageResolver;
using CameraCompanion.Recordings.ActionRules;
using CameraCompanion.Recordings.Cache;

namespace CameraCompanion.Devices.Storage.Private
{
    [SingleInstance]
    internal class SelectedStorageService : ISelectedStorageService
    {
        private readonly IRecordActionRuleService recordActionRuleService;
        private readonly ICameraService cameraService;
        private readonly IDiskCache diskCache;
        private readonly IRecordActionRuleParser recordActionRuleParser;
        private readonly IDeviceRecordingStatusCache deviceRecordingStatusCache;
        private readonly INetworkShareCache networkShareCache;
        private readonly INvrIdentifier nvrIdentifier;
        private readonly IStreamStorageResolver streamStorageResolver;

        public SelectedStorageService(IRecordActionRuleService recordActionRuleService,
                                      ICameraService cameraService,
                                      IDiskCache diskCache,
                                      IRecordActionRuleParser recordActionRuleParser,
                                      IDeviceRecordingStatusCache deviceRecordingStatusCache,
                                      INetworkShareCache networkShareCache,
                                      INvrIdentifier nvrIdentifier,
                                      IStreamStorageResolver streamStorageResolver)
        {
            this.recordActionRuleService = recordActionRuleService;
            this.cameraService = cameraService;
            this.diskCache = diskCache;
            this.recordActionRuleParser = recordActionRuleParser;
            this.deviceRecordingStatusCache = deviceRecordingStatusCache;
            this.networkShareCache = networkShareCache;
            this.nvrIdentifier = nvrIdentifier;
            this.streamStorageResolver = streamStorageResolver;
         }

        /// <summary>
        /// Cameras without storage are left out, and the rest are grouped by VapixDiskId. Example:
        /// two cameras on disk id "A" and one on "B" give two entries, each keyed by the first
        /// IStorage seen in its group.
        /// </summary>
        public async Task<Dictionary<IStorage, IEnumerable<Camera>>> GetSelectedStoragesAsync(string serialNumber)
        {
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber);
            
            Log.Info($"Getting selected storages for {serialNumber}.");
            var selectedStorages = new List<KeyValuePair<IStorage, Camera>>();

            foreach (var camera in cameraService.GetCamerasForDevice(serialNumber))
            {
                var storageResult = await GetSelectedStorageAsync(camera);

                if (storageResult != null)
                {
                    selectedStorages.Add(new KeyValuePair<IStorage, Camera>(storageResult, camera));
                }
            }

            return selectedStorages.GroupBy(storage => storage.Key.VapixDiskId, storageCamera => storageCamera)
                                   .ToDictionary(group => group.First().Key, group => group.Select(g => g.Value));
        }
        
        /// <summary>
        /// A failed disk retrieval is only logged, and the lookup then runs on whatever Disks
        /// holds. Returns null when no disk id equals the parsed storage id.
        /// </summary>
        public async Task<Axis.Vapix.Disks.Disk> TryGetSelectedDiskAsync(Camera camera)
        {
            Parameter.RequiresNotNull(camera);
            Log.Info($"Getting selected disk for {camera}.");

            var diskInformation = await diskCache.GetDiskInfoAsync(camera.SerialNumber);

            if (!diskInformation.SuccessfullyRetrievedDisks)
            {
                Log.Warn($"Not possible to get selected disk. No disks could be retrieved for {camera}.");
            }

            var availableDisks = diskInformation.Disks;
            var actionRules = await recordActionRuleService.GetActionRulesAsync(camera);
            // A single storage id is taken from all of the camera's action rules.
            var selectedDiskId = recordActionRuleParser.ParseActionRuleStorageId(actionRules);

            return availableDisks.FirstOrDefault(d => d.Id == selectedDiskId);
        }

        /// <summary>
        /// Returns null when the camera id no longer resolves to a camera.
        /// </summary>
        public async Task<IStorage> GetSelectedStorageAsync(CameraId cameraId)
        {
            var camera = cameraService.TryGetCamera(cameraId);
            if (camera is null)
            {
                Log.Debug($"Camera with id {cameraId} has been removed.");
                return null;
            }

            Log.Info($"Getting selected storage for {camera}.");

            return await GetSelectedStorageAsync(camera);
        }

        private async Task<IStorage> GetSelectedStorageAsync(Camera camera)
        {
            // A resolved stream storage takes precedence, so the disk, recording status and share
            // caches are not consulted.
            var possibleStreamStorage = await streamStorageResolver.TryGetAsync(camera);
            if (possibleStreamStorage != null)
            {
                return possibleStreamStorage;
            }
            
            var selectedDisk = await TryGetSelectedDiskAsync(camera);

            if (selectedDisk == null)
            {
                Log.Debug($"No disk found for {camera}");
                return null;
            }

            var deviceRecordingResult = await deviceRecordingStatusCache.GetDiskRecordStatusAsync(camera.Id, selectedDisk.Id);
            var hasStorageError = deviceRecordingResult.HasStorageError;
            // For example, HasStorageError true gives isDatabaseOk false for either storage type.
            var isDatabaseOk = !hasStorageError;

            if (selectedDisk.IsSDCard)
            {
                return new LocalDeviceStorage(selectedDisk, isDatabaseOk);
            }

            var networkShare = await networkShareCache.GetNetworkShareAsync(camera.SerialNumber);
            // With no cached share, isNvr is false and the address falls back to an empty string,
            // while path, user name and share name stay null.
            var isNvr = networkShare != null && nvrIdentifier.IsCompanionRecorderSharePath(networkShare.Path, camera.SerialNumber);
            return new NetworkDeviceStorage(networkShare?.Address ?? string.Empty,
                                            selectedDisk,
                                            isDatabaseOk,
                                            networkShare?.Path,
                                            isNvr,
                                            networkShare?.UserName,
                                            networkShare?.ShareName);
        }
    }
}
