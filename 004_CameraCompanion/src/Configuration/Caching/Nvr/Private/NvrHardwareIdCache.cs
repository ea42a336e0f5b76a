/*
 * Caches the hardware id of each NVR device by serial number, on top of the shared NVR cache base.
 * TryGetAsync reads through GetCachedValueAsync, and this class adds only a null default and the
 * fetch of the id from the NVR system service.
 */
using Axis.Core.DependencyInjection;
using CameraCompanion.Common.Service.Cache;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Nvr;
using CameraCompanion.Devices.Nvr.System;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Firmware.FirmwareInfo;

namespace CameraCompanion.Configuration.Caching.Nvr.Private
{
    [SingleInstance]
    internal class NvrHardwareIdCache : NvrCacheBase<HardwareId>, INvrHardwareIdCache
    {
        private readonly INvrSystemService nvrSystemService;

        public NvrHardwareIdCache(
            INvrSystemService nvrSystemService,
            INvrService nvrService,
            IDeviceSerialLocker deviceSerialLocker,
            ISimpleTaskCache<string> taskCache)
            : base(nvrService, deviceSerialLocker, taskCache)
        {
            this.nvrSystemService = nvrSystemService;
        }

        public Task<HardwareId> TryGetAsync(string serialNumber)
        {
            return GetCachedValueAsync(serialNumber);
        }

        /// <summary>
        /// Null is the default, so any caller that can receive it must handle a missing hardware
        /// id.
        /// </summary>
        protected override HardwareId GetDefaultValue()
        {
            return null;
        }

        protected override Task<HardwareId> RetrieveCacheValueAsync(Device device, CancellationToken ct)
        {
            // The service's task is handed back directly, with the device and token passed on as
            // given.
            return nvrSystemService.GetHardwareIdAsync(device, ct);
        }
    }
}
