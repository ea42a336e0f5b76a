/*
 * Caches brand information for each NVR device by serial number, on top of the shared NVR cache
 * base. TryGetAsync reads through GetCachedValueAsync, and this class supplies only a null default
 * and the fetch from the device brand client.
 */
using Axis.Core.DependencyInjection;
using CameraCompanion.Common.Service.Cache;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Nvr;
using CameraCompanion.Devices.ProductInfo;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Configuration.Caching.Nvr.Private
{
    [SingleInstance]
    internal class NvrBrandInfoCache : NvrCacheBase<DeviceBrandInfo>, INvrBrandInfoCache
    {
        private readonly IDeviceBrandClient deviceBrandClient;

        public NvrBrandInfoCache(
            INvrService nvrService,
            IDeviceSerialLocker deviceSerialLocker,
            ISimpleTaskCache<string> taskCache,
            IDeviceBrandClient deviceBrandClient)
            : base(nvrService, deviceSerialLocker, taskCache)
        {
            this.deviceBrandClient = deviceBrandClient;
        }

        public Task<DeviceBrandInfo> TryGetAsync(string serialNumber)
        {
            return GetCachedValueAsync(serialNumber);
        }

        /// <summary>
        /// The default is null, not an empty object, so any caller that can receive this default
        /// has to handle a null brand info.
        /// </summary>
        protected override DeviceBrandInfo GetDefaultValue()
        {
            return null;
        }

        protected override Task<DeviceBrandInfo> RetrieveCacheValueAsync(Device device, CancellationToken ct)
        {
            // The brand client's task is returned directly, and the device and token are passed on
            // as given.
            return deviceBrandClient.GetBrandInfoAsync(device, ct);
        }
    }
}
