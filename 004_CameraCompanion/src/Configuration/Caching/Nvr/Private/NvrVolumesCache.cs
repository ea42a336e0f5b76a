/*
 * Caches, per NVR serial, the storage volumes that the volume client wrapper lists for that NVR.
 * It is built on the shared NVR cache base for refresh, locking and failure fallback.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.DependencyInjection;
using CameraCompanion.Common.Service.Cache;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Nvr;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Info;
using CameraCompanion.Wrappers.Vapix.Nvr.Storage.Volume;

namespace CameraCompanion.Configuration.Caching.Nvr.Private
{
    [SingleInstance]
    internal class NvrVolumesCache : NvrCacheBase<IEnumerable<NvrStorageVolumeInfo>>, INvrVolumesCache
    {
        private readonly INvrStorageVolumeClientWrapper nvrStorageVolumeClientWrapper;
        private readonly IDeviceAttributesStore deviceAttributesStore;

        public NvrVolumesCache(INvrService nvrService,
            IDeviceSerialLocker deviceSerialLocker,
            ISimpleTaskCache<string> simpleDeviceTaskCache,
            INvrStorageVolumeClientWrapper nvrStorageVolumeClientWrapper,
            IDeviceAttributesStore deviceAttributesStore)
            : base(nvrService, deviceSerialLocker, simpleDeviceTaskCache)
        {
            this.nvrStorageVolumeClientWrapper = nvrStorageVolumeClientWrapper;
            this.deviceAttributesStore = deviceAttributesStore;
        }

        public Task<IEnumerable<NvrStorageVolumeInfo>> GetAsync(string serial)
        {
            // The serial is not validated here, unlike in the storage devices cache.
            return GetCachedValueAsync(serial);
        }

        protected override async Task<IEnumerable<NvrStorageVolumeInfo>> RetrieveCacheValueAsync(Device device,
            CancellationToken ct)
        {
            // Volume capabilities are checked first, with attributes fetched for
            // ProductType.PritaRo, so NVRs without them are never asked for a volume listing.
            var attributes = await deviceAttributesStore.GetDeviceAttributesAsync(device, ProductType.PritaRo);
            if (attributes.HasVolumeCapabilities == false)
            {
                // Returning the default here counts as a successful fetch, so the base stores an
                // empty list through UpdateCachedValue instead of logging a failure.
                return GetDefaultValue();
            }

            return await nvrStorageVolumeClientWrapper.ListStorageVolumesAsync(device, ct);
        }

        protected override IEnumerable<NvrStorageVolumeInfo> GetDefaultValue()
        {
            // A new empty list is built on each call.
            return new List<NvrStorageVolumeInfo>();
        }
    }
}
