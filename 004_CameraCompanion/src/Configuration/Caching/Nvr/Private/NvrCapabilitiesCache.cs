/*
 * Caches the capabilities of each NVR device by serial number, on top of the shared NVR cache
 * base. TryGetAsync reads through GetCachedValueAsync, and this class plugs in only a null default
 * and a call to the NVR system service that fetches the capabilities.
 */
using Axis.Core.DependencyInjection;
using CameraCompanion.Common.Service.Cache;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Nvr;
using CameraCompanion.Devices.Nvr.System;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Info;

namespace CameraCompanion.Configuration.Caching.Nvr.Private
{
    [SingleInstance]
    internal class NvrCapabilitiesCache : NvrCacheBase<NvrCapabilitiesInfo>, INvrCapabilitiesCache
    {
        private readonly INvrSystemService nvrSystemService;

        public NvrCapabilitiesCache(
            INvrService nvrService,
            IDeviceSerialLocker deviceSerialLocker,
            ISimpleTaskCache<string> taskCache,
            INvrSystemService nvrSystemService)
            : base(nvrService, deviceSerialLocker, taskCache)
        {
            this.nvrSystemService = nvrSystemService;
        }

        public Task<NvrCapabilitiesInfo> TryGetAsync(string serialNumber)
        {
            return GetCachedValueAsync(serialNumber);
        }

        /// <summary>
        /// Null is the default, so code that can receive it must treat null as capabilities not
        /// known.
        /// </summary>
        protected override NvrCapabilitiesInfo GetDefaultValue()
        {
            return null;
        }

        protected override Task<NvrCapabilitiesInfo> RetrieveCacheValueAsync(Device device, CancellationToken ct)
        {
            // The system service's task is returned without awaiting, so its result and any
            // exception pass through unchanged.
            return nvrSystemService.GetCapabilitiesAsync(device, ct);
        }
    }
}
