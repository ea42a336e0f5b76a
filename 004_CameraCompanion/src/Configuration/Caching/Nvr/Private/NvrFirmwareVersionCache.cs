/*
 * Caches the firmware version of each NVR device by serial number, built on the shared NVR cache
 * base. TryGetAsync reads through GetCachedValueAsync, and this class adds only a null default and
 * the fetch of the version from the NVR system service.
 */
using Axis.Core.DependencyInjection;
using CameraCompanion.Common.Service.Cache;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Nvr;
using CameraCompanion.Devices.Nvr.System;
using System.Threading;
using System.Threading.Tasks;
using Axis.Web.FirmwareLegacy;

namespace CameraCompanion.Configuration.Caching.Nvr.Private
{
    [SingleInstance]
    internal class NvrFirmwareVersionCache : NvrCacheBase<FirmwareVersion>, INvrFirmwareVersionCache
    {
        private readonly INvrSystemService nvrSystemService;

        public NvrFirmwareVersionCache(
            INvrSystemService nvrSystemService,
            INvrService nvrService,
            IDeviceSerialLocker deviceSerialLocker,
            ISimpleTaskCache<string> taskCache)
            : base(nvrService, deviceSerialLocker, taskCache)
        {
            this.nvrSystemService = nvrSystemService;
        }

        public Task<FirmwareVersion> TryGetAsync(string serialNumber)
        {
            return GetCachedValueAsync(serialNumber);
        }

        /// <summary>
        /// The default is null rather than some placeholder version, so any caller that can receive
        /// it must check for null before comparing versions.
        /// </summary>
        protected override FirmwareVersion GetDefaultValue()
        {
            return null;
        }

        protected override Task<FirmwareVersion> RetrieveCacheValueAsync(Device device, CancellationToken ct)
        {
            // Returned without awaiting, so the service's result and exceptions pass through as
            // they are.
            return nvrSystemService.GetFirmwareVersionAsync(device, ct);
        }
    }
}
