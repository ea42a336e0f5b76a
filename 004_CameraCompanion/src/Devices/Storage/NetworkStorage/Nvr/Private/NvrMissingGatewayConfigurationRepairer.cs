/*
 * Decides whether a camera reached through a tunnel has no entry in that tunnel device's gateway
 * configuration, and adds the entry when it has none. The check reads the camera's cached
 * connection info, then the cached gateway device list keyed by the tunnel's serial number. The
 * repair method runs that check first and calls the gateway configuration service only when it
 * reports the entry missing.
 */
using Autofac;
using CameraCompanion.Configuration.Caching.Nvr;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Cameras;
using CameraCompanion.Common.Service;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage.Installation.Gateway;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static Axis.Core.Contracts.Parameter;
using static Axis.Core.Logging.Log;
using System.Threading;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private
{
    class NvrMissingGatewayConfigurationRepairer : INvrMissingGatewayConfigurationRepairer
    {
        private readonly IDeviceConnectionInfoCache deviceConnectionInfoCache;
        private readonly INvrGatewayDevicesCache nvrGatewayDevicesCache;
        private readonly INvrGatewayConfigurationService nvrGatewayConfigurationService;

        public NvrMissingGatewayConfigurationRepairer(IDeviceConnectionInfoCache deviceConnectionInfoCache, 
            INvrGatewayDevicesCache nvrGatewayDevicesCache, 
            INvrGatewayConfigurationService nvrGatewayConfigurationService)
        {
            this.deviceConnectionInfoCache = deviceConnectionInfoCache;
            this.nvrGatewayDevicesCache = nvrGatewayDevicesCache;
            this.nvrGatewayConfigurationService = nvrGatewayConfigurationService;
        }

        /// <summary>
        /// Returns false when the camera has no tunnel or the gateway list holds its serial.
        /// Returns true both when the list lacks the serial and when the cached response yields no
        /// list, so a failed gateway lookup counts as missing. SingleOrDefault throws if two
        /// gateway entries carry the camera's serial.
        /// </summary>
        public async Task<bool> MissingGatewayConfigurationAsync(Camera camera)
        {
            RequiresNotNull(camera, nameof(camera));

            DeviceConnectionInfo info =
                await deviceConnectionInfoCache.GetAsync(camera.SerialNumber);

            if (info.Tunnel == null)
                return false;

            ClientResponse<IReadOnlyList<GatewayDevice>> hieGatewayDevices =
                await nvrGatewayDevicesCache.GetAsync(info.Tunnel.SerialNumber);
            if (hieGatewayDevices.TryGetResponse(out IReadOnlyList<GatewayDevice> nvrGatewayDevices)
                && nvrGatewayDevices.SingleOrDefault(d => d.Serial == camera.SerialNumber) != null)
                return false;

            return true;
        }

        public async Task<bool> RepairMissingGatewayConfigurationAsync(Camera camera, CancellationToken ct)
        {
            RequiresNotNull(camera, nameof(camera));

            if (await MissingGatewayConfigurationAsync(camera))
            {
                Axis.Core.Logging.Log.Info($"Creating missing Gateway Configuration for device {camera.Device}");
                // Connection info is read again here, keyed by camera.Device. Its tunnel serial
                // names the device the configuration is added to, using the camera's credentials
                // and a one-item list holding the camera's serial.
                DeviceConnectionInfo info = await deviceConnectionInfoCache.GetAsync(camera.Device);
                await nvrGatewayConfigurationService.AddDevicesAsync(
                    new Device(info.Tunnel.SerialNumber, camera.Credentials),
                    new List<string> {camera.SerialNumber},
                    ct);
                return true;
            }

            return false;
        }
    }
}
