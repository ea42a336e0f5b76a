/*
 * Caches NVR information per camera, keyed by camera serial number, on top of DeviceCacheBase.
 * RefreshAsync and RemoveAsync take a per-serial AsyncLock, so a refresh and a removal for the
 * same camera never interleave while different cameras proceed independently. Site-wide queries
 * read the cached entry of every device the camera service knows and keep only accessible NVRs,
 * deduplicated.
 */
using Axis.Core.DependencyInjection;
using Axis.Core.Threading;
using Axis.Vapix;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using CameraCompanion.Cameras;
using CameraCompanion.Configuration.Caching;
using Common.Extensions;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Axis.Core;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private.NvrInformation
{
    [SingleInstance]
    internal class NvrInfoCache : DeviceCacheBase<NvrInfoBase>, INvrInfoCache
    {
        /// <summary>
        /// One lock per camera serial, created on the first refresh or removal of that serial.
        /// </summary>
        private readonly ConcurrentDictionary<string, AsyncLock> nvrCacheLocks = new ConcurrentDictionary<string, AsyncLock>();

        private readonly INvrInfoRetriever nvrInfoRetriever;
        private readonly ICameraService cameraService;

        public NvrInfoCache(INvrInfoRetriever nvrInfoRetriever, ICameraService cameraService)
        {
            this.nvrInfoRetriever = nvrInfoRetriever;
            this.cameraService = cameraService;
        }

        public async Task RefreshAsync(Camera camera)
        {
            using (await nvrCacheLocks.GetOrAdd(camera.SerialNumber, _ => new AsyncLock()).LockAsync())
            {
                InvalidateCachedValue(camera.SerialNumber);

                try
                {
                    var info = await nvrInfoRetriever.GetNvrInfoAsync(camera);

                    UpdateCachedValue(camera.SerialNumber, info);
                }
                catch (VapixException e)
                {
                    Log.Warn($"Failed to get shares for {camera}, {e}");
                    SetLastCachedValueOrDefault(camera.SerialNumber);

                    // Rethrown after the cache entry is set back, so callers still see the
                    // failure.
                    throw;
                }
            }
        }

        public void Remove(Camera camera)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));
            // Not awaited; the removal task is handed to FailOnFaulted and runs under the serial's
            // lock.
            RemoveAsync(camera.SerialNumber).FailOnFaulted();
        }

        public async Task<AccessibleDeviceNvrInfo> GetAccessibleNvrByNvrSerialAsync(string nvrSerialNumber)
        {
            // Returns null when no accessible NVR has this serial, and throws if more than one
            // entry matches it.
            return (await GetAllAccessibleDeviceNvrInSiteAsync()).SingleOrDefault(nvr => nvr.NvrDevice.SerialNumber == nvrSerialNumber);
        }

        public async Task<IReadOnlyCollection<AccessibleDeviceNvrInfo>> GetAllAccessibleDeviceNvrInSiteAsync()
        {
            var nvrList = new List<AccessibleDeviceNvrInfo>();
            foreach (var device in cameraService.Devices)
            {
                // The as cast turns null entries and any other NvrInfoBase subtype into null, so
                // those cameras are skipped.
                AccessibleDeviceNvrInfo accessibleNvrInfo = await GetNvrInfoByCameraSerialAsync(device.SerialNumber) as AccessibleDeviceNvrInfo;
                if (accessibleNvrInfo != null)
                {
                    nvrList.Add(accessibleNvrInfo);
                }
            }

            // Cameras sharing an NVR collapse to one entry, e.g. three cameras on one NVR yield
            // one item.
            return nvrList.DistinctBy(nvr => nvr.NvrDevice).ToList();
        }

        public Task<NvrInfoBase> GetNvrInfoByCameraSerialAsync(string cameraSerialNumber)
        {
            return GetCachedValueAsync(cameraSerialNumber);
        }

        protected override NvrInfoBase GetDefaultValue()
        {
            return null;
        }

        private async Task RemoveAsync(string serialNumber)
        {
            using (await nvrCacheLocks.GetOrAdd(serialNumber, _ => new AsyncLock()).LockAsync())
            {
                // An entry is dropped only once the device is gone from the camera service.
                if (cameraService.TryGetDevice(serialNumber) != null)
                {
                    return;
                }

                RemoveCachedValue(serialNumber);
            }
        }
    }
}
