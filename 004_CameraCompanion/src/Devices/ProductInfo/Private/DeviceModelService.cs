/*
 * Builds DeviceModelInfo entries for a list of serial numbers from two sources. Camera entries are
 * assembled from the device info cache, the firmware version cache and the camera service. NVR
 * entries are taken from the NVR model info service and filtered by serial number. Camera matches
 * come first, in input order, followed by NVR matches in the order the NVR service returns them. A
 * serial number unknown to both sources produces no entry.
 */
using Axis.Core.Contracts;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Devices.Firmware;
using CameraCompanion.Devices.Firmware.Nvr;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Info;
using Common.Extensions;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.ProductInfo.Private
{
    internal class DeviceModelService : IDeviceModelService
    {
        private readonly IDeviceInfoCache deviceInfoCache;
        private readonly IFirmwareVersionCache firmwareVersionCache;
        private readonly ICameraService cameraService;
        private readonly INvrModelInfoService nvrModelInfoService;

        public DeviceModelService(
            IDeviceInfoCache deviceInfoCache,
            IFirmwareVersionCache firmwareVersionCache,
            ICameraService cameraService,
            INvrModelInfoService nvrModelInfoService
            )
        {
            this.deviceInfoCache = deviceInfoCache;
            this.firmwareVersionCache = firmwareVersionCache;
            this.cameraService = cameraService;
            this.nvrModelInfoService = nvrModelInfoService;
        }

        public async Task<DeviceModelInfo> GetModelInfoAsync(string serialNumber)
        {
            // The serial number is wrapped in a one-item list and the first result is taken, so
            // the result is null when nothing matches. If the serial matched both a camera and an
            // NVR, the camera entry wins because camera results come first.
            return (await GetModelInfoAsync(new List<string> { serialNumber })).FirstOrDefault();
        }

        public async Task<ReadOnlyCollection<DeviceModelInfo>> GetModelInfoAsync(IReadOnlyList<string> serialNumbers)
        {
            Parameter.RequiresNotNull(serialNumbers, nameof(serialNumbers));

            var cameraModels = await GetCameraModelInfoAsync(serialNumbers);
            // The NVR lookup starts only after every camera lookup has finished.
            var nvrModels = await GetNvrModelInfoAsync(serialNumbers);

            // The ProductType of the DoorStation is not defined in it's proc_properties.
            // ProductType must be retrieved from DeviceInfoCache instead of using DeviceModelInfo
            return cameraModels.Concat(nvrModels).ToList().AsReadOnly();
        }

        private async Task<IReadOnlyList<DeviceModelInfo>> GetCameraModelInfoAsync(IEnumerable<string> serialNumbers)
        {
            var deviceModelInfoList = new List<DeviceModelInfo>();
            foreach (var serialNumber in serialNumbers)
            {
                // Both cache reads run for every serial number, including ones the camera service
                // does not resolve.
                var deviceInfo = await deviceInfoCache.GetDeviceInfoAsync(serialNumber);

                // Firmware version must be retrieved from service instead of using DeviceModelInfo
                var firmwareVersion = await firmwareVersionCache.GetFirmwareVersionAsync(serialNumber);

                // Only serial numbers the camera service resolves to a device become camera
                // entries; the rest are dropped here and can still match as an NVR.
                var device = cameraService.TryGetDevice(serialNumber);
                if (device != null)
                {
                    deviceModelInfoList.Add(new DeviceModelInfo(device, deviceInfo.ModelName, firmwareVersion, deviceInfo.ProductType));
                }
            }

            return deviceModelInfoList.ToList();
        }

        private async Task<IReadOnlyList<DeviceModelInfo>> GetNvrModelInfoAsync(IEnumerable<string> serialNumbers)
        {
            var nvrModelInfos = await nvrModelInfoService.GetNvrModelInfoAsync();
            // Fetches every NVR model info and keeps those whose device serial number is in the
            // request. LINQ Contains compares with exact, case-sensitive string equality. Example:
            // a request for A1 and B2 against NVRs B2 and C3 keeps only B2.
            return nvrModelInfos.Where(n => serialNumbers.Contains(n.Device.SerialNumber)).ToReadOnlyList();
        }
    }
}
