/*
 * Caches, per NVR serial, the storage devices that the NVR storage service lists for that NVR,
 * using the shared NVR cache base for refresh, per-serial locking and failure fallback.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using CameraCompanion.Common.Service.Cache;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Nvr;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.NvrClientWrappers;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage;

namespace CameraCompanion.Configuration.Caching.Nvr.Private
{
    [SingleInstance]
    internal class NvrDevicesCache :
        NvrCacheBase<IReadOnlyCollection<NvrListedStorageDevice>>,
        INvrDevicesCache
    {
        private readonly INvrStorageService nvrStorageService;
        public NvrDevicesCache(INvrService nvrService,
            IDeviceSerialLocker deviceSerialLocker,
            ISimpleTaskCache<string> simpleTaskCache,
            INvrStorageService nvrStorageService)
            : base(nvrService, deviceSerialLocker, simpleTaskCache)
        {
            this.nvrStorageService = nvrStorageService;
        }

        public Task<IReadOnlyCollection<NvrListedStorageDevice>> GetAsync(string serial)
        {
            // Unlike the network share, volume, storage limit and directly connected device
            // caches, this getter rejects a null, empty or whitespace serial before reading the
            // cache.
            Parameter.RequiresNotNullOrWhiteSpace(serial);
            return GetCachedValueAsync(serial);
        }

        protected override async Task<IReadOnlyCollection<NvrListedStorageDevice>> RetrieveCacheValueAsync(Device device, CancellationToken ct)
        {
            // ToList copies the listing into a new concrete list, so the cached value is a list
            // built once per refresh.
            return (await nvrStorageService.ListStorageDevicesAsync(device, ct)).ToList();
        }

        protected override IReadOnlyCollection<NvrListedStorageDevice> GetDefaultValue()
        {
            // A new empty list is built on each call.
            return new List<NvrListedStorageDevice>();
        }
    }
}
