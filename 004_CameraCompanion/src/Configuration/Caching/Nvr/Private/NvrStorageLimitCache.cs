/*
 * Caches, per NVR serial, the recording storage limits read from the NVR. It skips the request
 * entirely for devices whose attributes report no volume capabilities.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using Axis.Vapix.Recordings.Storage;
using CameraCompanion.Common.Service.Cache;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Nvr;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Wrappers.Vapix.Nvr.Storage;

namespace CameraCompanion.Configuration.Caching.Nvr.Private
{
    [SingleInstance]
    internal class NvrStorageLimitCache : NvrCacheBase<IEnumerable<StorageLimit>>, INvrStorageLimitCache
    {
        private readonly INvrRecordingStorageClientWrapper nvrRecordingStorageClientWrapper;
        private readonly IDeviceAttributesStore deviceAttributesStore;

        public NvrStorageLimitCache(INvrService nvrService,
            IDeviceSerialLocker deviceSerialLocker,
            ISimpleTaskCache<string> taskCache,
            INvrRecordingStorageClientWrapper nvrRecordingStorageClientWrapper,
            IDeviceAttributesStore deviceAttributesStore)
            : base(nvrService, deviceSerialLocker, taskCache)
        {
            this.nvrRecordingStorageClientWrapper = nvrRecordingStorageClientWrapper;
            this.deviceAttributesStore = deviceAttributesStore;
        }

        public Task<IEnumerable<StorageLimit>> GetAsync(string serial)
        {
            return GetCachedValueAsync(serial);
        }

        protected override async Task<IEnumerable<StorageLimit>> RetrieveCacheValueAsync(Device device, CancellationToken ct)
        {
            // Attributes are requested with ProductType.PritaRo for every device, and the answer
            // decides whether the storage API is called at all.
            var attributes = await deviceAttributesStore.GetDeviceAttributesAsync(device, ProductType.PritaRo);
            // Only an explicit false short-circuits here; any other value lets the storage limits
            // request go ahead.
            if (attributes.HasVolumeCapabilities == false)
            {
                return GetDefaultValue();
            }

            var storageLimits = await nvrRecordingStorageClientWrapper.GetRecordingStorageLimitsAsync(device, ct);
            // Only the response's Data is cached; the rest of the response is dropped.
            return storageLimits.Data;
        }

        protected override IEnumerable<StorageLimit> GetDefaultValue()
        {
            // A new empty list is built on each call; it is also returned above for devices
            // without volume capabilities.
            return new List<StorageLimit>();
        }
    }
}
