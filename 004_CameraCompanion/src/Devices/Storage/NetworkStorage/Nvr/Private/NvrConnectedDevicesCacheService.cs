/*
 * Works out which known cameras are attached to a given NVR, either directly by PoE or through a
 * network share on it, using cached NVR information. PoE devices come from the NVR's
 * DirectlyConnectedDevices, filtered to those the camera service holds; every other camera is
 * matched by comparing its cached NVR info with the NVR's. The list variant runs the per-NVR
 * lookup for several NVRs concurrently and concatenates the results.
 */
using Axis.Core.Contracts;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Info;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private
{
    internal class NvrConnectedDevicesCacheService : INvrConnectedDevicesCacheService
    {
        private readonly ICameraService cameraService;
        private readonly INvrInfoCache nvrInfoCache;

        public NvrConnectedDevicesCacheService(ICameraService cameraService, INvrInfoCache nvrInfoCache)
        {
            this.cameraService = cameraService;
            this.nvrInfoCache = nvrInfoCache;
        }

        public async Task<IEnumerable<Device>> GetNvrConnectedDevicesAsync(string nvrSerialNumber)
        {
            var poeConnectedDevices = await GetPoEConnectedDevicesAsync(nvrSerialNumber);

            var connectedDevices = new List<Device>();
            // Cameras already found by PoE are excluded before the share check, and the check runs
            // one device at a time; the PoE query is deferred, so Except and AddRange each
            // evaluate it again against cameraService.Devices.
            foreach (var device in cameraService.Devices.Except(poeConnectedDevices))
            {
                if (await HasDeviceShareOnNvrAsync(device, nvrSerialNumber))
                {
                    connectedDevices.Add(device);
                }
            }

            connectedDevices.AddRange(poeConnectedDevices);

            return connectedDevices;
        }

        public async Task<IEnumerable<Device>> GetConnectedDevicesForNvrListAsync(IEnumerable<string> nvrSerialNumbers)
        {
            Parameter.RequiresNotNull(nvrSerialNumbers);

            var tasks = nvrSerialNumbers.Select(GetNvrConnectedDevicesAsync);
            // Results keep the order of nvrSerialNumbers and no duplicates are removed, so a
            // device matched by two NVRs appears twice.
            return (await Task.WhenAll(tasks)).SelectMany(devices => devices);
        }

        public async Task<bool> HasDeviceShareOnNvrAsync(Device device, string nvrSerialNumber)
        {
            Parameter.RequiresNotNull(device);
            Parameter.RequiresNotNullOrWhiteSpace(nvrSerialNumber);

            var deviceNvrInfo = await nvrInfoCache.GetNvrInfoByCameraSerialAsync(device.SerialNumber);
            var nvrInfo = await nvrInfoCache.GetAccessibleNvrByNvrSerialAsync(nvrSerialNumber);

            // A camera with no cached NVR info, or an NVR not found as accessible, gives false.
            if (deviceNvrInfo is null || nvrInfo is null)
            {
                return false;
            }
            return AreSameNvr(deviceNvrInfo, nvrInfo);
        }

        public async Task<IEnumerable<Device>> GetPoEConnectedDevicesAsync(string nvrSerialNumber)
        {
            Parameter.RequiresNotNullOrWhiteSpace(nvrSerialNumber);

            var nvrInfo = await nvrInfoCache.GetAccessibleNvrByNvrSerialAsync(nvrSerialNumber);
            if (nvrInfo is null)
            {
                return Enumerable.Empty<Device>();
            }

            return nvrInfo.DirectlyConnectedDevices.Where(device => cameraService.Devices.Contains(device));
        }

        private static bool AreSameNvr(NvrInfoBase deviceNvrInfo, AccessibleDeviceNvrInfo nvrInfo)
        {
            if(deviceNvrInfo is AccessibleDeviceNvrInfo deviceAccessibleNvrInfo)
            {
                return deviceAccessibleNvrInfo.NvrDevice.SerialNumber == nvrInfo?.NvrDevice.SerialNumber;
            }
            // A camera whose info is not the accessible kind is matched by address: the NVR's
            // share address must equal the camera's recorded address.
            return nvrInfo.NetworkShare.Address == deviceNvrInfo.Address;
        }
    }
}
