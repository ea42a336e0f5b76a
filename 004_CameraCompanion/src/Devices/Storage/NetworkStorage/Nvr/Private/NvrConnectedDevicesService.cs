/*
 * Works out which known devices store to a given NVR. It joins two groups: devices the NVR reports
 * as directly (PoE) connected, and other known devices whose cached NVR info points at that NVR.
 * GetNvrConnectedDevicesAsync gets the PoE group first, then tests every other known device with
 * HasDeviceShareOnNvrAsync. GetConnectedDevicesForNvrsAsync runs that query for several NVR
 * serials at once and flattens the results. Only devices present in the camera service's Devices
 * list are ever returned.
 */
namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    using Cameras;

    using global::Axis.Core.Contracts;

    /// <summary>
    /// Service to query which devices are connected to an NVR.
    /// </summary>
    internal class NvrConnectedDevicesService : INvrConnectedDevicesService
    {
        private readonly ICameraService cameraService;

        private readonly INvrInfoCache nvrInfoCache;

        public NvrConnectedDevicesService(ICameraService cameraService, INvrInfoCache nvrInfoCache)
        {
            this.cameraService = cameraService;
            this.nvrInfoCache = nvrInfoCache;
        }

        public async Task<IEnumerable<Device>> GetNvrConnectedDevicesAsync(string nvrSerialNumber)
        {
            var poeConnectedDevices = await this.GetPoEConnectedDevicesAsync(nvrSerialNumber);

            var connectedDevices = new List<Device>();
            // Except removes the PoE devices so they are not tested and added twice; Except also
            // drops duplicate devices. Each remaining device is awaited one after another, so each
            // check hits the cache in turn.
            foreach (var device in this.cameraService.Devices.Except(poeConnectedDevices))
            {
                if (await this.HasDeviceShareOnNvrAsync(device, nvrSerialNumber))
                {
                    connectedDevices.Add(device);
                }
            }

            // PoE devices go after the share-matched ones, so the result lists share-matched
            // devices first.
            connectedDevices.AddRange(poeConnectedDevices);
            return connectedDevices;
        }

        public async Task<IEnumerable<Device>> GetConnectedDevicesForNvrsAsync(IEnumerable<string> nvrSerialNumbers)
        {
            Parameter.RequiresNotNull(nvrSerialNumbers, nameof(nvrSerialNumbers));

            // All NVR queries run concurrently, and one failing query fails the whole call.
            // SelectMany does not remove duplicates, so a device matched by two NVRs appears
            // twice.
            var physcialNvrConnectedDevices =
                await Task.WhenAll(nvrSerialNumbers.Select(this.GetNvrConnectedDevicesAsync));
            return physcialNvrConnectedDevices.SelectMany(devices => devices);
        }

        public async Task<bool> HasDeviceShareOnNvrAsync(Device device, string nvrSerialNumber)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            Parameter.RequiresNotNullOrWhiteSpace(nvrSerialNumber, nameof(nvrSerialNumber));

            var deviceNvrInfo = await this.nvrInfoCache.GetNvrInfoByCameraSerialAsync(device.SerialNumber);
            var nvrInfo = await this.nvrInfoCache.GetAccessibleNvrByNvrSerialAsync(nvrSerialNumber);

            // A device with no cached NVR info, or an NVR that the cache does not list as
            // accessible, counts as not connected.
            if (deviceNvrInfo == null || nvrInfo == null)
            {
                return false;
            }

            return AreSameNvr(deviceNvrInfo, nvrInfo);
        }

        public async Task<IEnumerable<Device>> GetPoEConnectedDevicesAsync(string nvrSerialNumber)
        {
            Parameter.RequiresNotNullOrWhiteSpace(nvrSerialNumber, nameof(nvrSerialNumber));

            var nvrInfo = await this.nvrInfoCache.GetAccessibleNvrByNvrSerialAsync(nvrSerialNumber);

            return nvrInfo == null
                       ? Enumerable.Empty<Device>()
                       : nvrInfo.DirectlyConnectedDevices.Where(device => this.cameraService.Devices.Contains(device));
        }

        /// <summary>
        /// Devices whose info names an NVR device are matched by NVR serial number. Any other info
        /// is matched by comparing the NVR's network share address with the address in the device's
        /// info.
        /// </summary>
        private static bool AreSameNvr(NvrInfoBase deviceNvrInfo, AccessibleDeviceNvrInfo nvrInfo)
        {
            if (deviceNvrInfo is AccessibleDeviceNvrInfo accessibleDeviceNvrInfo)
            {
                return accessibleDeviceNvrInfo.NvrDevice.SerialNumber == nvrInfo?.NvrDevice.SerialNumber;
            }

            return nvrInfo.NetworkShare.Address == deviceNvrInfo.Address;
        }
    }
}
