/*
 * Resolves the recording storage an NVR provides for a camera, as an IStorage. TryGetAsync asks
 * the recorded video provider which device records the camera and returns null when that device is
 * the camera itself. Otherwise it reads the NVR's listed devices, the recorder status error flag
 * and the NVR capabilities from caches. The capabilities choose the branch: NVRs supporting the
 * disk CGI get free space from their capacity minus the used size reported by a live
 * storage-limits call, and the others from cached volume and limit entries. Missing pieces are
 * logged as comma-joined reasons and replaced by zero, empty or a 30-day default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix.Recordings.Storage;
using ByteSizeLib;
using CameraCompanion.Cameras;
using CameraCompanion.Configuration.Caching.Nvr;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Exceptions;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Info;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage;
using CameraCompanion.Metadata.Nvr.RecordingStatus;
using CameraCompanion.Recordings.RecordedVideoProvider;
using CameraCompanion.Recordings.RecordingGroups;
using CameraCompanion.Wrappers.Vapix.Nvr.Storage;
using Axis.Vapix;

namespace CameraCompanion.Devices.Storage.Private.StorageResolver
{
    internal class StreamStorageResolver : IStreamStorageResolver
    {
        private readonly INvrDevicesCache nvrDevicesCache;
        private readonly INvrVolumesCache nvrVolumesCache;
        private readonly INvrStorageLimitCache storageLimitCache;
        private readonly IRecordingStatusCache recorderStatusCache;
        private readonly IRecordedVideoProviderService recordedVideoProviderService;
        private readonly INvrCapabilitiesCache nvrCapabilitiesCache;
        private readonly IRecordingGroupCache recordingGroupCache;
        private readonly INvrRecordingStorageClientWrapper nvrRecordingStorageClientWrapper;

        /// <summary>
        /// Only stores the injected caches and services; every lookup happens per call in
        /// TryGetAsync.
        /// </summary>
        public StreamStorageResolver(INvrDevicesCache nvrDevicesCache,
            INvrVolumesCache nvrVolumesCache,
            INvrStorageLimitCache storageLimitCache,
            IRecordingStatusCache recorderStatusCache,
            IRecordedVideoProviderService recordedVideoProviderService,
            INvrCapabilitiesCache nvrCapabilitiesCache,
            IRecordingGroupCache recordingGroupCache,
            INvrRecordingStorageClientWrapper nvrRecordingStorageClientWrapper)
        {
            this.nvrDevicesCache = nvrDevicesCache;
            this.nvrVolumesCache = nvrVolumesCache;
            this.storageLimitCache = storageLimitCache;
            this.recorderStatusCache = recorderStatusCache;
            this.recordedVideoProviderService = recordedVideoProviderService;
            this.nvrCapabilitiesCache = nvrCapabilitiesCache;
            this.recordingGroupCache = recordingGroupCache;
            this.nvrRecordingStorageClientWrapper = nvrRecordingStorageClientWrapper;
        }

        public async Task<IStorage> TryGetAsync(Camera camera)
        {
            camera.RequiresNotNull(nameof(camera));

            Device rvpDevice = recordedVideoProviderService.GetDevice(camera.SerialNumber);

            // When the provider reported for the camera is the camera itself, no NVR is involved,
            // so no storage is resolved.
            if (rvpDevice.SerialNumber == camera.SerialNumber)
            {
                return null;
            }

            // Both values are read before the capabilities check because the fallback path below
            // logs them too.
            NvrListedStorageDevice deviceForCamera = await TryGetStorageDeviceAsync(rvpDevice, camera).ConfigureAwait(false);
            var nvrRetrieveStreamError = await recorderStatusCache.HasErrorAsync(camera.SerialNumber).ConfigureAwait(false);

            NvrCapabilitiesInfo nvrCapabilities = await nvrCapabilitiesCache.TryGetAsync(rvpDevice.SerialNumber).ConfigureAwait(false);
            if (nvrCapabilities == null)
            {
                LogStorageError(camera, true, deviceForCamera, nvrRetrieveStreamError);
                // Placeholder storage when capabilities are missing: empty storage id, zero free
                // and total, 30-day retention and a false flag.
                return new StreamStorage(rvpDevice.SerialNumber, string.Empty, 0, 0, 30, false);
            }

            return nvrCapabilities.SupportsDiskCgi
                ? await BuildStreamStorageForDiskAsync(camera, rvpDevice, deviceForCamera, nvrRetrieveStreamError, nvrCapabilities)
                : await BuildStreamStorageForVolumesAsync(camera, rvpDevice, deviceForCamera, nvrRetrieveStreamError);
        }

        private async Task<IStorage> BuildStreamStorageForDiskAsync(Camera camera, Device rvpDevice, NvrListedStorageDevice deviceForCamera, bool nvrRetrieveStreamError, NvrCapabilitiesInfo nvrCapabilities)
        {
            // The flag is true only when the NVR lists the camera and no stream error is cached.
            // It becomes the last constructor argument, and when it is false the reasons are
            // logged but the storage is still built.
            var hasErrors = deviceForCamera != null && !nvrRetrieveStreamError;
            if (!hasErrors)
            {
                LogStorageError(camera, false, deviceForCamera, nvrRetrieveStreamError);
            }

            try
            {
                var retentionTime = await recordingGroupCache.GetRetentionTimeInDaysAsync(rvpDevice, camera).ConfigureAwait(false);
                var storageResult = await nvrRecordingStorageClientWrapper.GetRecordingStorageLimitsAsync(rvpDevice, System.Threading.CancellationToken.None);

                // SingleOrDefault yields null when there is no entry and throws when there is more
                // than one, so the call must report at most one limit.
                var limitForCamera = storageResult.Data.SingleOrDefault();

                var deviceCapacity = ByteSize.FromMegaBytes(nvrCapabilities.StorageCapacityInMB);
                // ByteSizeLib converts the capacity to kilobytes, and the result is truncated to
                // long; UsedSize is subtracted from this value.
                var storageLimit = (long)deviceCapacity.KiloBytes;

                // The minus binds before ??, so a missing limit entry makes the whole difference
                // null and free space 0. For example, a limit of 500000 with UsedSize 120000 gives
                // 380000 free.
                return new StreamStorage(rvpDevice.SerialNumber,
                    "HDD_DISK",
                    storageLimit - limitForCamera?.UsedSize ?? default(long),
                    storageLimit,
                    retentionTime,
                    hasErrors);
            }
            catch (NvrException e)
            {
                // Only NvrException is turned into null; other exceptions reach the caller.
                Log.Warn($"Could not resolve the storage for {camera}: {e}");
                return null;
            }
        }

        private async Task<IStorage> BuildStreamStorageForVolumesAsync(Camera camera, Device rvpDevice, NvrListedStorageDevice deviceForCamera, bool nvrRetrieveStreamError)
        {
            var volumeForCamera = await TryGetVolumeAsync(rvpDevice, camera).ConfigureAwait(false);
            var limitForCamera = await TryGetStorageLimitAsync(rvpDevice, volumeForCamera).ConfigureAwait(false);

            // The flag is true only when all three cache entries are found and no stream error is
            // cached.
            var hasErrors = deviceForCamera != null && volumeForCamera != null && limitForCamera != null && !nvrRetrieveStreamError;
            if (!hasErrors)
            {
                LogStorageErrorWithVolume(camera, deviceForCamera, volumeForCamera, limitForCamera, nvrRetrieveStreamError);
            }

            // A missing limit gives 0 free and 0 total; for example, Size 1000 with UsedSize 400
            // gives 600 free. A missing volume gives an empty storage id and a 30-day max age.
            return new StreamStorage(rvpDevice.SerialNumber, volumeForCamera?.StorageId ?? string.Empty,
                limitForCamera?.Size - limitForCamera?.UsedSize ?? 0,
                limitForCamera?.Size ?? 0, volumeForCamera?.MaxAge ?? 30,
                hasErrors);
        }

        private async Task<NvrListedStorageDevice> TryGetStorageDeviceAsync(Device nvrDevice, Camera camera)
        {
            // Listed devices are matched by comparing their MacAddress with the camera serial
            // number; more than one match throws.
            return (await nvrDevicesCache.GetAsync(nvrDevice.SerialNumber).ConfigureAwait(false))
                .SingleOrDefault(d => d.MacAddress == camera.SerialNumber);
        }

        private async Task<NvrStorageVolumeInfo> TryGetVolumeAsync(Device nvrDevice, Camera camera)
        {
            // Volumes use the same MacAddress-to-serial match, and their StorageId then selects
            // the limit entry.
            return (await nvrVolumesCache.GetAsync(nvrDevice.SerialNumber).ConfigureAwait(false))
                .SingleOrDefault(v => v.MacAddress == camera.SerialNumber);
        }

        private async Task<StorageLimit> TryGetStorageLimitAsync(Device nvrDevice, NvrStorageVolumeInfo volumeForCamera)
        {
            // With no volume, the predicate compares DiskId with null, so an entry whose DiskId is
            // null would match.
            return (await storageLimitCache.GetAsync(nvrDevice.SerialNumber).ConfigureAwait(false))
                .SingleOrDefault(v => v.DiskId == volumeForCamera?.StorageId);
        }

        private static void LogStorageErrorWithVolume(Camera camera, NvrListedStorageDevice deviceForCamera, NvrStorageVolumeInfo volumeForCamera, StorageLimit limitForCamera, bool nvrRetrieveStreamError)
        {
            // Each missing piece adds one reason. For example, a missing volume and limit log
            // "Storage error: missing volume, missing limits for" followed by the camera.
            var errors = new List<string>(4);
            if (deviceForCamera == null)
            {
                errors.Add("missing device");
            }

            if (volumeForCamera == null)
            {
                errors.Add("missing volume");
            }

            if (limitForCamera == null)
            {
                errors.Add("missing limits");
            }

            if (nvrRetrieveStreamError)
            {
                errors.Add("recorder status cache error");
            }

            var error = string.Join(", ", errors.ToArray());
            Log.Warn($"Storage error: {error} for {camera}");
        }

        private static void LogStorageError(Camera camera, bool missingApiInformation, NvrListedStorageDevice deviceForCamera, bool nvrRetrieveStreamError)
        {
            // The disk path calls this with missingApiInformation false, and only when its flag is
            // false, which guarantees at least one of the other two reasons.
            var errors = new List<string>(3);
            if (missingApiInformation)
            {
                errors.Add("missing NVR capabilities");
            }

            if (deviceForCamera == null)
            {
                errors.Add("missing device");
            }

            if (nvrRetrieveStreamError)
            {
                errors.Add("NVR unable to retrieve stream from camera");
            }

            var error = string.Join(", ", errors.ToArray());
            Log.Warn($"Storage error: {error} for {camera}");
        }
    }
}
