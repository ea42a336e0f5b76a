/*
 * Converts between a camera's link records and external-device info objects. A "Tunnel" link
 * carries its tunnel configuration as JSON in Info, while a "RecordedVideoProvider" link carries
 * only a serial number. TryParseExternalDeviceInfo maps a link to TunnelInfo or
 * RecordedVideoProviderInfo, and TryCreateDeviceLink maps them back. Parse failures and unknown
 * link types end as null or false, not as exceptions.
 */
using System.Collections.Generic;
using System.Linq;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Sites.InternetSites.Models;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using CameraCompanion.Cameras;
using Newtonsoft.Json;

namespace CameraCompanion.Sites.InternetSites.Private
{
    internal class ExternalDeviceConfigurationHelper : IExternalDeviceConfigurationHelper
    {
        public string TryGetSerializedConfig(StoredCamera camera)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));

            // Takes the first link typed "Tunnel"; with none, the result is null rather than an
            // exception.
            return camera.CameraLinks.FirstOrDefault(l => l.LinkType == "Tunnel")?.Info;
        }

        public string TryGetSerializedConfig(InternetCamera camera)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));

            return camera.CameraLinks.FirstOrDefault(l => l.LinkType == "Tunnel")?.Info;
        }

        public TunnelConfiguration TryParseTunnelConfig(string json)
        {
            Parameter.RequiresNotNull(json, nameof(json));

            try
            {
                // A JSON text of null also deserializes to null, so callers must handle null from
                // either path.
                return JsonConvert.DeserializeObject<TunnelConfiguration>(json);
            }
            catch (JsonException)
            {
                Log.Warn("Failed to deserialize tunnel information. ManualAddress: {0}", json);
            }

            return null;
        }

        public bool TryParseExternalDeviceInfo(IReadOnlyList<CameraLink>links, out IExternalDeviceInfo externalDeviceInfo)
        {
            Parameter.RequiresNotNull(links, nameof(links));

            // Only the first link is examined, so a Tunnel link listed after another link type is
            // not found here.
            var link = links.FirstOrDefault();

            switch (link?.LinkType)
            {
                case "Tunnel":
                    var deserializeTunnelConfig = TryParseTunnelConfig(link.Info);
                    // A tunnel link whose Info fails to parse yields null, so the method returns
                    // false for it.
                    externalDeviceInfo = deserializeTunnelConfig == null ? null : new TunnelInfo(link.SerialNumber, deserializeTunnelConfig.HttpPort, deserializeTunnelConfig.HttpsPort, deserializeTunnelConfig.Thumbprint);
                    break;
                case "RecordedVideoProvider":
                    externalDeviceInfo = new RecordedVideoProviderInfo(link.SerialNumber);
                    break;
                default:
                    externalDeviceInfo = null;
                    break;
            }

            return externalDeviceInfo != null;
        }

        public bool TryCreateDeviceLink(IExternalDeviceInfo externalDeviceInfo, out CameraLink link)
        {
            if (externalDeviceInfo == null)
            {
                link = null;
                return false;
            }

            switch (externalDeviceInfo)
            {
                case TunnelInfo tunnelInfo:
                    var tunnelConfiguration = ResolveCameraTunnel(tunnelInfo);
                    // The ports and thumbprint are copied into a TunnelConfiguration and written
                    // as JSON, the same shape that TryParseTunnelConfig reads back.
                    var json = JsonConvert.SerializeObject(tunnelConfiguration);
                    link = new CameraLink(externalDeviceInfo.SerialNumber, "Tunnel", json);
                    return true;
                case RecordedVideoProviderInfo _:
                    link = new CameraLink(externalDeviceInfo.SerialNumber, "RecordedVideoProvider", null);
                    return true;
                default:
                    link = null;
                    return false;
            }
        }

        public IEnumerable<CameraLink> RemoveExternalDeviceLink(IEnumerable<CameraLink> cameraLinks)
        {
            // Only Tunnel links are dropped, while RecordedVideoProvider and other links pass
            // through; the filter runs lazily when the result is enumerated.
            return cameraLinks.Where(c => c.LinkType != "Tunnel");
        }

        private static TunnelConfiguration ResolveCameraTunnel(TunnelInfo tunnelInfo)
        {
            return new TunnelConfiguration(tunnelInfo.HttpPort, tunnelInfo.HttpsPort, tunnelInfo.CertificateThumbprint);
        }
    }
}
