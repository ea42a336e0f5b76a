/*
 * Builds NVR model information from three caches keyed by serial number. GetNvrModelInfoAsync
 * walks the devices the NVR service holds and awaits each lookup in turn. It keeps only devices
 * for which all three cache entries exist. TryGetNvrModelInfoAsync combines brand info (short
 * product name and product type), firmware version and hardware id into one record. If any of the
 * three is missing, it logs a warning and returns null instead of throwing.
 */
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Telvonex.Firmware;
using Axis.Web.FirmwareLegacy;
using CameraCompanion.Configuration.Caching.Nvr;
using CameraCompanion.Devices.Nvr;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Info;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Firmware.Nvr.Private
{
    internal class NvrModelInfoService : INvrModelInfoService
    {
        public NvrModelInfoService(INvrFirmwareVersionCache nvrFirmwareVersionCache, INvrService nvrService, INvrHardwareIdCache nvrHardwareIdCache,
            INvrBrandInfoCache nvrBrandInfoCache)
        {
            this.nvrFirmwareVersionCache = nvrFirmwareVersionCache;
            this.nvrService = nvrService;
            this.nvrHardwareIdCache = nvrHardwareIdCache;
            this.nvrBrandInfoCache = nvrBrandInfoCache;
        }

        public async Task<IReadOnlyCollection<NvrDeviceModelInfo>> GetNvrModelInfoAsync()
        {
            var nvrDeviceList = nvrService.Devices;

            var modelInfos = new List<NvrDeviceModelInfo>();
            foreach (var nvr in nvrDeviceList)
            {
                // A null result is dropped, so the returned collection can be shorter than the
                // device list; for example, three NVRs with one uncached give two entries.
                var nvrModelInfo = await TryGetNvrModelInfoAsync(nvr);
                if (nvrModelInfo != null)
                {
                    modelInfos.Add(nvrModelInfo);
                }
            }

            return modelInfos.AsReadOnly();
        }

        public async Task<NvrDeviceModelInfo> TryGetNvrModelInfoAsync(Device device)
        {
            Parameter.RequiresNotNull(device, nameof(device));

            // The three lookups run one after another. All three are awaited even when an earlier
            // one returned null, and the missing values are checked together afterwards.
            var brandInfo = await nvrBrandInfoCache.TryGetAsync(device.SerialNumber);
            var version = await nvrFirmwareVersionCache.TryGetAsync(device.SerialNumber);
            var id = await nvrHardwareIdCache.TryGetAsync(device.SerialNumber);

            if (brandInfo == null || version == null || id == null)
            {
                Log.Warn($"Could not get device model info for {device}.");
                return null;
            }

            return new NvrDeviceModelInfo(device, brandInfo.ProductShortName, version, brandInfo.ProductType, id);
        }

        private readonly INvrFirmwareVersionCache nvrFirmwareVersionCache;
        private readonly INvrService nvrService;
        private readonly INvrHardwareIdCache nvrHardwareIdCache;
        private readonly INvrBrandInfoCache nvrBrandInfoCache;
    }
}
