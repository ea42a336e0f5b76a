/*
 * Answers tunnel questions from the cached device connection information: whether one device is
 * reached through a tunnel, and which known cameras go through the tunnel with a given serial
 * number.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using CameraCompanion.Cameras;

namespace CameraCompanion.Devices.DeviceConnection.Private
{
    internal class TunnelService : ITunnelService
    {
        private readonly IDeviceConnectionInfoCache deviceConnectionInfoCache;
        private readonly ICameraService cameraService;

        public TunnelService(IDeviceConnectionInfoCache deviceConnectionInfoCache, ICameraService cameraService)
        {
            this.deviceConnectionInfoCache = deviceConnectionInfoCache;
            this.cameraService = cameraService;
        }

        public async Task<bool> IsTunnelingAsync(string serialNumber)
        {
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber);
            // Only TunnelInfo counts as a tunnel, so a device whose external info is a
            // RecordedVideoProviderInfo gives false.
            return (await deviceConnectionInfoCache.GetAsync(serialNumber)).Tunnel != null;
        }

        public async Task<IReadOnlyList<Camera>> GetCamerasUsingSameNvrTunnelAsync(string nvrSerialNumber)
        {
            Parameter.RequiresNotNullOrWhiteSpace(nvrSerialNumber);
            var cameras = cameraService.Cameras;
            var camerasConnectedToTunnel = new List<Camera>();
            // One cache lookup per camera, awaited in turn, so the result keeps the order of
            // cameraService.Cameras.
            foreach (var camera in cameras)
            {
                var cameraDeviceInfo = await deviceConnectionInfoCache.GetAsync(camera.Device);
                // String.Equals with a null argument returns false, so untunneled cameras are
                // skipped; the match is ordinal and case-sensitive.
                if (nvrSerialNumber.Equals(cameraDeviceInfo.Tunnel?.SerialNumber))
                {
                    camerasConnectedToTunnel.Add(camera);
                }
            }

            return camerasConnectedToTunnel.AsReadOnly();
        }
    }
}
