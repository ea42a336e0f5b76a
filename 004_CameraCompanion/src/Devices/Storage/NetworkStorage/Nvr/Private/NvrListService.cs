/*
 * Builds the list of NVRs a site can reach by combining two sources: NVRs that the share info
 * cache links to the site's cameras as accessible, and the devices the NVR service already knows.
 * Duplicates are removed before a read-only list is returned.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Nvr;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Info;
using Common.Extensions;

namespace  CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private
{
    internal class NvrListService : INvrListService
    {
        private readonly ICameraService cameraService;
        private readonly INvrNetworkShareInfoCache nvrNetworkShareInfoCache;
        private readonly INvrService nvrService;

        public NvrListService(ICameraService cameraService,
            INvrNetworkShareInfoCache nvrNetworkShareInfoCache,
            INvrService nvrService)
        {
            this.cameraService = cameraService;
            this.nvrNetworkShareInfoCache = nvrNetworkShareInfoCache;
            this.nvrService = nvrService;
        }
        
        public async Task<IReadOnlyCollection<Device>> ListAccessibleNvrDevicesInSiteAsync()
        {
            // Lazy query over the camera service's devices; it is enumerated once, by the loop
            // below.
            var serialNumbers = cameraService.Devices.Select(device => device.SerialNumber);
            var nvrList = new List<Device>();
            foreach (var serialNumber in serialNumbers)
            {
                // Each camera is looked up in turn and awaited before the next one. Only results
                // of type AccessibleDeviceNvrInfo add their NVR; any other result, including null,
                // is skipped.
                if (await nvrNetworkShareInfoCache.GetNvrInfoByCameraSerialAsync(serialNumber) is Info.AccessibleDeviceNvrInfo info)
                {
                    nvrList.Add(info.NvrDevice);
                }
            }
            
            nvrList.AddRange(nvrService.Devices);
            
            // Distinct relies on Device's own equality, so one NVR reached through several
            // cameras, or also held by the NVR service, is listed once if those Device values
            // compare equal.
            return nvrList.Distinct().ToReadOnlyList();
        }
    }
}
