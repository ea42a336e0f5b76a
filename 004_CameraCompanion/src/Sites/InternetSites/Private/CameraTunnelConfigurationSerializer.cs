/*
 * Converts a stored camera's tunnel information to JSON and parses such JSON back, but only while
 * the SultanEnabled toggle is on; otherwise both return null. Serializing looks up the NVR's
 * connection info in the cache by the tunnel's serial number and combines it with the camera
 * address and tunnel port. Parsing logs at debug level and returns null for text that is not valid
 * tunnel JSON, so callers can pass any string.
 */
using System;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Contracts.Private;
using Axis.Core.Logging;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Sites.InternetSites.Models;
using Common.FeatureToggling;
using Newtonsoft.Json;

namespace CameraCompanion.Sites.InternetSites.Private
{
    internal class CameraTunnelConfigurationSerializer : ICameraTunnelConfigurationSerializer
    {
        private readonly IConnectionInfoCache connectionInfoCache;

        private readonly IFeatureToggleService featureToggleService;

        public CameraTunnelConfigurationSerializer(IConnectionInfoCache connectionInfoCache, IFeatureToggleService featureToggleService)
        {
            this.connectionInfoCache = connectionInfoCache;
            this.featureToggleService = featureToggleService;
        }

        public async Task<string> TryGetSerializedConfigAsync(StoredCamera camera)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));

            // A camera without a tunnel produces null instead of JSON.
            if (!featureToggleService.SultanEnabled || camera.Tunnel == null)
            {
                return null;
            }

            var tunnelConfig = await ResolveCameraTunnelAsync(camera);

            return JsonConvert.SerializeObject(tunnelConfig);
        }

        public CameraTunnelConfiguration TryParseTunnelConfig(string json)
        {
            if (!featureToggleService.SultanEnabled)
            {
                return null;
            }

            try
            {
                // A missing required property also raises a JsonException, which is caught below
                // and turned into null.
                return JsonConvert.DeserializeObject<CameraTunnelConfiguration>(json);
            }
            catch (JsonException)
            {
                Log.Debug("Failed to deserialize tunnel information. ManualAddress: {0}", json);

                return null;
            }
        }

        private async Task<CameraTunnelConfiguration> ResolveCameraTunnelAsync(StoredCamera camera)
        {
            var tunnelInfo = camera.Tunnel;
            // The tunnel's serial number identifies the NVR whose address and port are fetched;
            // the port is then cast to uint to fit the model.
            var nvrConnectionInfo = await connectionInfoCache.GetConnectionInfoAsync(tunnelInfo.SerialNumber);

            return new CameraTunnelConfiguration(
                camera.Address,
                tunnelInfo.SerialNumber,
                tunnelInfo.Port,
                nvrConnectionInfo.Address,
                (uint)nvrConnectionInfo.Port);
        }
    }
}
