/*
 * Caches recorder info per camera serial number on top of DeviceCacheBase, filling each entry by
 * asking nvrInfoRetriever about the camera's device. Refreshes and removals of the same serial are
 * serialized through a per-serial AsyncLock. Only administrators trigger fetches. For other users,
 * and after a failed fetch, SetLastCachedValueOrDefault settles the entry instead. Lookups by
 * recorder serial scan every known device's entry.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core;
using Axis.Core.Contracts;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using Axis.Core.Threading;
using CameraCompanion.Cameras;
using CameraCompanion.Common.Service.Cache;
using CameraCompanion.Configuration.Caching;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Storage.Disks;
using CameraCompanion.Sites.Access.User;
using Common.Extensions;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Info.Private
{
    [SingleInstance]
    [Obsolete("Old cache for accessing ACRs, only works with network shares. Use NvrService or one of the nvr caches instead.")]
    internal class NvrNetworkShareInfoCache
        : DeviceCacheBase<NvrInfoBase>, ICachePlugin, INvrNetworkShareInfoCache
    {
        private readonly INvrInfoRetriever nvrInfoRetriever;
        private readonly ICameraService cameraService;
        private readonly ICurrentUserService currentUserService;

        /// <summary>
        /// One lock per serial, created on first use by RefreshAsync or RemoveAsync and kept
        /// afterwards, so a removal cannot interleave with a refresh of that serial.
        /// </summary>
        private readonly ConcurrentDictionary<string, AsyncLock> nvrCacheLocks = new ConcurrentDictionary<string, AsyncLock>();

        public NvrNetworkShareInfoCache(INvrInfoRetriever nvrInfoRetriever, ICameraService cameraService, ITaskCache<string, NvrInfoBase> taskCache, ICurrentUserService currentUserService) :
            base(taskCache)
        {
            this.nvrInfoRetriever = nvrInfoRetriever;
            this.cameraService = cameraService;
            this.currentUserService = currentUserService;
        }

        public RefreshPriority RefreshPriority => RefreshPriority.Normal;

        public async Task RefreshAsync(Camera camera, CancellationToken ct)
        {
            // Non-administrators never reach the retriever, and the call returns without error.
            if (currentUserService.CurrentUserAccessLevel != UserAccessLevel.Administrator)
            {
                SetLastCachedValueOrDefault(camera.SerialNumber);
                return;
            }
            Parameter.RequiresNotNull(camera);

            using (await nvrCacheLocks.GetOrAdd(camera.SerialNumber, (_) => new AsyncLock()).LockAsync())
            {
                try
                {
                    await UpdateDeviceCacheAsync(camera,
                        ct,
                        GetNvrInfoAsync);
                }
                catch (DeviceDiskException e)
                {
                    Log.Warn(FormattableStringFactory.Create("Failed to list network shares for {0}. {1}.", camera, e));
                    SetLastCachedValueOrDefault(camera.SerialNumber);
                    throw;
                }
                catch (Exception e) when (e.IsNotFatal())
                {
                    Log.Warn(FormattableStringFactory.Create("Failed to get shares for {0}, {1}", camera, e));
                    SetLastCachedValueOrDefault(camera.SerialNumber);
                    throw;
                }
            }
        }

        public Task RefreshAsync(IEnumerable<Camera> cameras, CancellationToken ct)
        {
            Parameter.RequiresNotNull(cameras);

            // Runs one refresh per distinct Device, using the first camera of each group: for
            // cameras A and B on device D, only A's serial is refreshed. WhenAll rethrows a
            // failure only after every refresh has finished.
            return Task.WhenAll(cameras
                .GroupBy(c => c.Device)
                .Select(g => RefreshAsync(g.First(), ct)));
        }

        public void Initialize(IEnumerable<Camera> cameras)
        {
            Parameter.RequiresNotNull(cameras);

            foreach (var serialNumber in cameras.Select(c => c.SerialNumber))
            {
                InitializeCachedValue(serialNumber);
            }
        }

        public async Task RemoveAsync(Camera camera)
        {
            Parameter.RequiresNotNull(camera);

            var serialNumber = camera.SerialNumber;

            using (await nvrCacheLocks.GetOrAdd(serialNumber, (_) => new AsyncLock()).LockAsync())
            {
                // If the serial still maps to a device, the entry is kept. Checking inside the
                // lock keeps this decision consistent with a concurrent refresh.
                if (cameraService.TryGetDevice(serialNumber) != null)
                {
                    return;
                }

                RemoveCachedValue(serialNumber);
            }
        }

        public async Task<AccessibleDeviceNvrInfo> GetAccessibleNvrByNvrSerialAsync(string nvrSerialNumber)
        {
            // Yields null when no recorder has that serial. SingleOrDefault throws if two distinct
            // entries share it.
            return (await GetAllAccessibleDeviceNvrInSiteAsync())
                .SingleOrDefault(nvr => nvr.NvrDevice.SerialNumber == nvrSerialNumber);
        }

        public Task<NvrInfoBase> GetNvrInfoByCameraSerialAsync(string cameraSerialNumber)
        {
            return GetCachedValueAsync(cameraSerialNumber);
        }

        /// <summary>
        /// Null is the default entry value, so callers of GetNvrInfoByCameraSerialAsync must handle
        /// null.
        /// </summary>
        protected override NvrInfoBase GetDefaultValue()
        {
            return null;
        }

        private async Task<IReadOnlyCollection<AccessibleDeviceNvrInfo>> GetAllAccessibleDeviceNvrInSiteAsync()
        {
            var nvrList = new List<AccessibleDeviceNvrInfo>();

            foreach (var device in cameraService.Devices)
            {
                // Null entries and the other NvrInfoBase subclasses fail this pattern and are
                // skipped.
                if (await GetNvrInfoByCameraSerialAsync(device.SerialNumber) is AccessibleDeviceNvrInfo nvrInfo)
                {
                    nvrList.Add(nvrInfo);
                }
            }

            // Several devices can report the same recorder, and DistinctBy keeps the first entry
            // per recorder device.
            return nvrList.DistinctBy(nvr => nvr.NvrDevice).ToList();
        }

        private Task<NvrInfoBase> GetNvrInfoAsync(Camera camera, CancellationToken ct)
        {
            return nvrInfoRetriever.GetNvrInfoAsync(camera.Device, ct);
        }
    }
}
