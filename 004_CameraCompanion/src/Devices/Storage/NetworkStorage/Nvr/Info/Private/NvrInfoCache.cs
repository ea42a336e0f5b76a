/*
 * Caches NVR information per camera serial number on top of the DeviceCacheBase task cache.
 * Entries are filled through INvrInfoRetriever using each camera's Device. Refresh and removal for
 * a serial take the same per-serial async lock, so they never overlap for that serial. Only
 * administrators trigger a fetch; other users and failed fetches settle the entry to its last
 * cached value or the null default. Site-wide lookups read the cached value of every device the
 * camera service knows, keep those of type AccessibleDeviceNvrInfo and drop duplicates by NVR
 * device.
 */
namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Info.Private
{
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Core.Contracts;
    using Axis.Core.DependencyInjection;
    using Axis.Core.Logging;
    using Axis.Core.Threading;
    using Axis.Vapix;
    using CameraCompanion.Cameras;
    using CameraCompanion.Common.Service.Cache;
    using CameraCompanion.Configuration.Caching;
    using CameraCompanion.Devices.Storage.Disks;
    using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.NvrClientWrappers;
    using CameraCompanion.Sites.Access;
    using CameraCompanion.Sites.Access.User;
    using global::Common.Extensions;

    [SingleInstance]
    internal class NvrInfoCache : DeviceCacheBase<NvrInfoBase>, ICachePlugin, INvrInfoCache
    {
        private readonly INvrInfoRetriever nvrInfoRetriever;
        private readonly ICameraService cameraService;
        private readonly ICurrentUserService currentUserService;

        /// <summary>
        /// One lock per serial number, created on first use by a refresh or a removal and kept
        /// afterwards.
        /// </summary>
        private readonly ConcurrentDictionary<string, AsyncLock> nvrCacheLocks = new ConcurrentDictionary<string, AsyncLock>();

        public NvrInfoCache(
            INvrInfoRetriever nvrInfoRetriever,
            ICameraService cameraService,
            ITaskCache<string, NvrInfoBase> taskCache,
            ICurrentUserService currentUserService)
            : base(taskCache)
        {
            this.nvrInfoRetriever = nvrInfoRetriever;
            this.cameraService = cameraService;
            this.currentUserService = currentUserService;
        }

        public RefreshPriority RefreshPriority => RefreshPriority.Normal;

        public async Task RefreshAsync(Cameras.Camera camera)
        {
            // Non-administrators never query the device; their refresh only settles the entry to
            // its last cached value or null.
            if (currentUserService.CurrentUserAccessLevel != UserAccessLevel.Administrator)
            {
                SetLastCachedValueOrDefault(camera.SerialNumber);
                return;
            }

            Parameter.RequiresNotNull(camera, nameof(camera));

            using (await nvrCacheLocks.GetOrAdd(camera.SerialNumber, _ => new AsyncLock()).LockAsync())
            {
                try
                {
                    // The base class fills the entry using GetNvrInfoAsync as the fetch delegate.
                    await UpdateDeviceCacheAsync(camera, GetNvrInfoAsync);
                }
                catch (DeviceDiskException e)
                {
                    Log.Warn($"Failed to list network shares for {camera}. {e}.");
                    // The entry is settled through SetLastCachedValueOrDefault before the
                    // exception is rethrown, so the caller still sees the failure.
                    SetLastCachedValueOrDefault(camera.SerialNumber);
                    throw;
                }
                catch (VapixException e)
                {
                    Log.Warn($"Failed to get shares for {camera}, {e}");
                    SetLastCachedValueOrDefault(camera.SerialNumber);
                    throw;
                }
            }
        }

        public Task RefreshAsync(IEnumerable<Camera> cameras)
        {
            Parameter.RequiresNotNull(cameras, nameof(cameras));

            // Cameras sharing a Device are refreshed once, through the first camera in each group;
            // for example, five cameras on two devices start two concurrent refreshes, and the
            // returned task faults if either one rethrows.
            return Task.WhenAll(cameras.GroupBy(c => c.Device).Select(g => RefreshAsync(g.First())));
        }

        public void Initialize(IEnumerable<Camera> cameras)
        {
            Parameter.RequiresNotNull(cameras, nameof(cameras));

            foreach (var serialNumber in cameras.Select(c => c.SerialNumber))
            {
                InitializeCachedValue(serialNumber);
            }
        }

        public async Task RemoveAsync(Camera camera)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));

            var serialNumber = camera.SerialNumber;

            using (await nvrCacheLocks.GetOrAdd(serialNumber, _ => new AsyncLock()).LockAsync())
            {
                // A serial that the camera service still resolves to a device keeps its entry; the
                // check runs under the lock, so it can't interleave with a refresh of the same
                // serial.
                if (cameraService.TryGetDevice(serialNumber) != null)
                {
                    return;
                }

                RemoveCachedValue(serialNumber);
            }
        }

        public async Task<AccessibleDeviceNvrInfo> GetAccessibleNvrByNvrSerialAsync(string nvrSerialNumber)
        {
            // Returns null when no NVR matches; SingleOrDefault throws if two distinct NVR devices
            // in the list share the serial number.
            return (await GetAllAccessibleDeviceNvrInSiteAsync()).SingleOrDefault(nvr => nvr.NvrDevice.SerialNumber == nvrSerialNumber);
        }

        /// <summary>
        /// Retrieves all NVRs that could be found via the camera service in the site
        /// </summary>
        /// <returns>A list of NVR information.</returns>
        public async Task<IReadOnlyCollection<AccessibleDeviceNvrInfo>> GetAllAccessibleDeviceNvrInSiteAsync()
        {
            var nvrList = new List<AccessibleDeviceNvrInfo>();

            // Devices are read one at a time; a null entry, or any NvrInfoBase that isn't an
            // AccessibleDeviceNvrInfo, fails the pattern match and is skipped.
            foreach (var device in cameraService.Devices)
            {
                if (await GetNvrInfoByCameraSerialAsync(device.SerialNumber) is AccessibleDeviceNvrInfo nvrInfo)
                {
                    nvrList.Add(nvrInfo);
                }
            }

            // Get the unique values.
            return nvrList.DistinctBy(nvr => nvr.NvrDevice).ToList();
        }

        public Task<NvrInfoBase> GetNvrInfoByCameraSerialAsync(string cameraSerialNumber)
        {
            return GetCachedValueAsync(cameraSerialNumber);
        }

        protected override NvrInfoBase GetDefaultValue()
        {
            // Null marks a camera without NVR information, which the type pattern in
            // GetAllAccessibleDeviceNvrInSiteAsync skips.
            return null;
        }

        private Task<NvrInfoBase> GetNvrInfoAsync(Camera camera)
        {
            // The retrieval can't be cancelled because CancellationToken.None is passed.
            return nvrInfoRetriever.GetNvrInfoAsync(camera.Device, CancellationToken.None);
        }
    }
}
