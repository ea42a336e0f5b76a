/*
 * Caches, per NVR serial, the network shares that the NVR storage service lists, with refresh,
 * per-serial locking and failure fallback handled by the NVR cache base.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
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
    internal class NvrNetworkSharesCache :
        NvrCacheBase<IReadOnlyList<NvrListedNetworkShareInfo>>,
        INvrNetworkSharesCache
    {
        private readonly INvrStorageService nvrStorageService;
        /// <summary>
        /// A single read-only empty list instance is reused as the default for all serials.
        /// </summary>
        private readonly IReadOnlyList<NvrListedNetworkShareInfo> defaultValue =
            new List<NvrListedNetworkShareInfo>().AsReadOnly();

        public NvrNetworkSharesCache(INvrService nvrService, IDeviceSerialLocker deviceSerialLocker,
            ISimpleTaskCache<string> taskCache,
            INvrStorageService nvrStorageService)
            : base(nvrService, deviceSerialLocker, taskCache)
        {
            this.nvrStorageService = nvrStorageService;
        }

        public Task<IReadOnlyList<NvrListedNetworkShareInfo>> GetAsync(string serialNumber)
        {
            // No serial check happens here; the value comes straight from the base cache lookup.
            return GetCachedValueAsync(serialNumber);
        }

        protected override IReadOnlyList<NvrListedNetworkShareInfo> GetDefaultValue()
        {
            return defaultValue;
        }

        protected override Task<IReadOnlyList<NvrListedNetworkShareInfo>> RetrieveCacheValueAsync(Device device, CancellationToken ct)
        {
            // Returned without await. The base refresh awaits it inside its try block, so a
            // synchronous throw is handled like a faulted task.
            return nvrStorageService.ListSharesAsync(device, ct);
        }
    }
}
