/*
 * Works out which cameras depend on a given NVR by three routes: the NVR's cached list of directly
 * connected devices, the NVR's cached network shares matched to camera serials, and cached
 * connection info whose tunnel names the NVR. Those routes look only at devices the camera service
 * knows. GetAffectedDevicesAsync joins the share-or-direct set with the tunnel set, while the
 * other public methods expose single routes or apply the share test to a caller's list. The
 * per-camera loops await each cache lookup in turn.
 */
using CameraCompanion.Cameras;
using CameraCompanion.Configuration.Caching.Nvr;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.NvrClientWrappers;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static Axis.Core.Contracts.Parameter;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private
{
    internal class NvrRelatedDevicesCacheService : INvrRelatedDevicesCacheService
    {
        private readonly ICameraService cameraService;
        private readonly IDeviceConnectionInfoCache deviceConnectionInfoCache;
        private readonly INvrNetworkSharesCache nvrNetworkSharesCache;
        private readonly INvrDirectlyConnectedDevicesCache nvrDirectlyConnectedDevicesCache;
        private readonly IDeviceFactory deviceFactory;

        public NvrRelatedDevicesCacheService(ICameraService cameraService, 
            IDeviceConnectionInfoCache deviceConnectionInfoCache,
            INvrNetworkSharesCache nvrNetworkSharesCache,
            INvrDirectlyConnectedDevicesCache nvrDirectlyConnectedDevicesCache, 
            IDeviceFactory deviceFactory)
        {
            this.cameraService = cameraService;
            this.deviceConnectionInfoCache = deviceConnectionInfoCache;
            this.nvrNetworkSharesCache = nvrNetworkSharesCache;
            this.nvrDirectlyConnectedDevicesCache = nvrDirectlyConnectedDevicesCache;
            this.deviceFactory = deviceFactory;
        }

        public async Task<IEnumerable<Device>> GetAffectedDevicesAsync(string nvrSerialNumber)
        {
            RequiresNotNullOrWhiteSpace(nvrSerialNumber, nameof(nvrSerialNumber));
            IEnumerable<Device> connectedDevices = await GetConnectedDevicesAsync(nvrSerialNumber);
            IEnumerable<Device> tunnelDevices = await GetTunnelDevicesAsync(nvrSerialNumber);

            // Distinct drops a camera found by both routes, such as one with a share on the NVR
            // that also tunnels through it, insofar as Device equality treats the two instances as
            // equal.
            return connectedDevices.Concat(tunnelDevices).Distinct();
        }

        public async Task<IEnumerable<Device>> GetConnectedDevicesForNvrListAsync (IEnumerable<string> nvrSerialNumbers)
        {
            RequiresNotNull(nvrSerialNumbers, nameof(nvrSerialNumbers));

            var deviceTasks = nvrSerialNumbers.Select(GetConnectedDevicesAsync);
            // The per-NVR lookups run concurrently through WhenAll, and the results are flattened
            // without removing duplicates, so a camera linked to two listed NVRs appears twice.
            return (await Task.WhenAll( deviceTasks)).SelectMany(devices => devices);
        }

        public async Task<IEnumerable<Device>> GetConnectedDevicesAsync(string nvrSerialNumber)
        {
            RequiresNotNullOrWhiteSpace(nvrSerialNumber, nameof(nvrSerialNumber));

            var directlyConnectedDevices = await GetDirectlyConnectedDevicesAsync(nvrSerialNumber);

            var connectedDevices = new List<Device>();
            // Directly connected devices are excluded before the share test so they are not added
            // twice. The result lists share-matched cameras first, then the direct ones.
            foreach (Device camera in cameraService.Devices.Except(directlyConnectedDevices))
            {
                if (await HasDeviceShareOnNvrAsync(camera, nvrSerialNumber))
                {
                    connectedDevices.Add(camera);
                }
            }

            connectedDevices.AddRange(directlyConnectedDevices);

            return connectedDevices;
        }

        public async Task<IEnumerable<Device>> GetDirectlyConnectedDevicesAsync(string nvrSerialNumber)
        {
            var cachedDevices = await nvrDirectlyConnectedDevicesCache.GetAsync(nvrSerialNumber);
            // An entry is kept only if its serial belongs to a camera the camera service knows,
            // and each kept entry is rebuilt through the device factory. The query is deferred, so
            // the factory runs again on every enumeration, and GetConnectedDevicesAsync enumerates
            // it twice.
            return cachedDevices.Where(d => cameraService.Devices.Select(camera => camera.SerialNumber)
                .Contains(d.Device.SerialNumber)).Select(d =>
                deviceFactory.Create(d.Device.SerialNumber));
        }

        public async Task<IEnumerable<Device>> FilterDevicesWithShareOnNvrAsync(IEnumerable<Device> devices,
            string nvrSerialNumber)
        {
            var devicesWithShareOnNvr = new List<Device>();
            // Devices are tested one at a time and kept in input order; an empty input gives an
            // empty list.
            foreach (Device device in devices)
            {
                if (await HasDeviceShareOnNvrAsync(device, nvrSerialNumber))
                {
                    devicesWithShareOnNvr.Add(device);
                }
            }

            return devicesWithShareOnNvr;
        }

        public async Task<bool> IsDirectlyConnectedAsync(string serialNumber, string nvrSerialNumber)
        {
            var cachedDevices = await nvrDirectlyConnectedDevicesCache.GetAsync(nvrSerialNumber);
            // True only when the serial is in the NVR's directly connected cache and also belongs
            // to a known camera; the serial must match exactly.
            return cachedDevices.Where(d => cameraService.Devices.Select(camera => camera.SerialNumber)
                .Contains(d.Device.SerialNumber)).Any(d => d.Device.SerialNumber == serialNumber);
        }

        public async Task<bool> HasDeviceShareOnNvrAsync(Device device, string nvrSerialNumber)
        {
            RequiresNotNull(device, nameof(device));
            RequiresNotNullOrWhiteSpace(nvrSerialNumber, nameof(nvrSerialNumber));

            var shares = await nvrNetworkSharesCache.GetAsync(nvrSerialNumber);
            // A share counts for a device when its MacAddress equals the device's serial number
            // ignoring case, so "ab12" matches "AB12".
            return shares.Any(s => s.MacAddress.Equals(device.SerialNumber, StringComparison.OrdinalIgnoreCase));
        }

        private async Task<IEnumerable<Device>> GetTunnelDevicesAsync(string nvrSerialNumber)
        {
            var cameras = cameraService.Devices;
            List<Device> connectedTunnelDevices = new List<Device>();

            foreach (var camera in cameras)
            {
                DeviceConnectionInfo info =
                    await deviceConnectionInfoCache.GetAsync(camera.SerialNumber);
                // A camera without a tunnel is skipped. The tunnel serial must equal the NVR
                // serial exactly, including case, unlike the share test.
                if (info.Tunnel != null && info.Tunnel.SerialNumber.Equals(nvrSerialNumber))
                {
                    connectedTunnelDevices.Add(camera);
                }
            }

            return connectedTunnelDevices;
        }
    }
}
