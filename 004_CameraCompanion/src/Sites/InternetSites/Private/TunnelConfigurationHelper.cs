/*
 * Finds, reads and builds the camera link whose link type is "Tunnel", whose Info string holds the
 * tunnel settings as JSON. Reading goes from the link's Info through TryParseTunnelConfig into a
 * TunnelInfo that also takes the link's serial number. TryCreateDeviceLink reverses this: the
 * ports and thumbprint become the JSON, and the serial number goes on the link itself. Only the
 * first "Tunnel" link in a list is ever read.
 */
using System.Linq;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Sites.InternetSites.Models;
using JetBrains.Annotations;
using Newtonsoft.Json;

namespace CameraCompanion.Sites.InternetSites.Private
{
    internal class TunnelConfigurationHelper : ITunnelConfigurationHelper
    {
        /// <summary>
        /// Link type used to match, create and filter tunnel links; any other value is treated as a
        /// non-tunnel link.
        /// </summary>
        private const string TunnelType = "Tunnel";

        [CanBeNull]
        public string TryGetSerializedConfig([NotNull] StoredCamera camera)
        {
            Parameter.RequiresNotNull(camera);
            CameraLink link = camera.CameraLinks.FirstOrDefault(l => l.LinkType == TunnelType);
            // Null when the camera has no tunnel link.
            return link?.Info;
        }

        [CanBeNull]
        public string TryGetSerializedConfig([NotNull] InternetCamera camera)
        {
            Parameter.RequiresNotNull(camera);
            CameraLink link = camera.CameraLinks.FirstOrDefault(l => l.LinkType == TunnelType);
            return link?.Info;
        }

        [CanBeNull]
        public TunnelConfiguration TryParseTunnelConfig([NotNull] string json)
        {
            Parameter.RequiresNotNull(json);

            // Only JsonException is caught and turned into null; other exceptions reach the
            // caller.
            try
            {
                return JsonConvert.DeserializeObject<TunnelConfiguration>(json);
            }
            catch (JsonException)
            {
                Log.Debug("Failed to deserialize tunnel information. ManualAddress: {0}", json);
                return null;
            }
        }

        public bool TryParseTunnelInfo([NotNull] System.Collections.Generic.IReadOnlyList<CameraLink> links, [CanBeNull] out TunnelInfo tunnelInfo)
        {
            Parameter.RequiresNotNull(links);

            // Set up front so every path leaves null in the out value unless both the link and its
            // JSON are found.
            tunnelInfo = null;
            CameraLink camLink = links.FirstOrDefault(l => l.LinkType == TunnelType);
            if (camLink != null)
            {
                TunnelConfiguration tunnelConfiguration = TryParseTunnelConfig(camLink.Info);
                tunnelInfo = tunnelConfiguration != null ? new TunnelInfo(camLink.SerialNumber, tunnelConfiguration.HttpPort, tunnelConfiguration.HttpsPort, tunnelConfiguration.Thumbprint) : null;
            }
            return tunnelInfo != null;
        }

        public bool TryCreateDeviceLink(TunnelInfo tunnelInfo, out CameraLink link)
        {
            if (tunnelInfo == null)
            {
                link = null;
                return false;
            }

            // Only the ports and thumbprint are serialized; the serial number goes in the link's
            // own field, as TryParseTunnelInfo expects when it reads it back.
            string serialized = JsonConvert.SerializeObject(ResolveCameraTunnel(tunnelInfo));
            link = new CameraLink(tunnelInfo.SerialNumber, TunnelType, serialized);
            return true;
        }

        public bool HasTunnelAssociation(StoredCamera storedCamera)
        {
            return storedCamera.CameraLinks.Any(d => d.LinkType == TunnelType);
        }

        public System.Collections.Generic.IEnumerable<CameraLink> RemoveTunnelLink(System.Collections.Generic.IEnumerable<CameraLink> cameraLinks)
        {
            // Deferred LINQ query: links are filtered as the result is enumerated, not when this
            // returns.
            return cameraLinks.Where(c => c.LinkType != TunnelType);
        }

        private static TunnelConfiguration ResolveCameraTunnel(TunnelInfo tunnelInfo)
        {
            return new TunnelConfiguration(tunnelInfo.HttpPort, tunnelInfo.HttpsPort, tunnelInfo.CertificateThumbprint);
        }
    }
}
