/*
 * Returns the devices recorded as directly connected to a given NVR on one port, keeping only
 * those that the camera service also knows by serial number. The per-NVR device list comes from a
 * cache, so this code makes no request to the NVR itself.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Telvonex.Firmware.FirmwareInfo;
using Axis.Web.FirmwareLegacy;
using CameraCompanion.Cameras;
using CameraCompanion.Configuration.Caching.Nvr;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.NvrClientWrappers;
using Common.Extensions;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.ConnectedDevices.Private
{
    internal class DirectlyConnectedDevicesService : IDirectlyConnectedDevicesService
    {
        private readonly ICameraService cameraService;
        private readonly INvrDirectlyConnectedDevicesCache nvrDirectlyConnectedDevicesCache;

        public DirectlyConnectedDevicesService(ICameraService cameraService, INvrDirectlyConnectedDevicesCache nvrDirectlyConnectedDevicesCache)
        {
            this.cameraService = cameraService;
            this.nvrDirectlyConnectedDevicesCache = nvrDirectlyConnectedDevicesCache;
        }

        /// <summary>
        /// Example: if the cache holds A on port 1, B on port 2 and C on port 1, and the camera
        /// service knows only A and B, port 1 yields just A; an empty cache or no match gives an
        /// empty read-only list.
        /// </summary>
        public async Task<IReadOnlyCollection<DirectlyConnectedDevice>> GetDevicesUsingPortAsync(string nvrSerialNumber, uint portNumber)
        {
            Parameter.RequiresNotNullOrWhiteSpace(nvrSerialNumber, nameof(nvrSerialNumber));

            var result = new List<DirectlyConnectedDevice>();
            var connectedDevices = await nvrDirectlyConnectedDevicesCache.GetAsync(nvrSerialNumber).ConfigureAwait(false);
            foreach (var directlyConnectedDevice in connectedDevices)
            {
                // A device unknown to the camera service is skipped even when its port matches.
                if (cameraService.TryGetDevice(directlyConnectedDevice.Device.SerialNumber, out _))
                {
                    if (directlyConnectedDevice.Port == portNumber)
                    {
                        result.Add(directlyConnectedDevice);
                    }
                }
            }

            return result.ToReadOnlyList();
        }
    }
}
