/*
 * Contract for moving tunnel settings between forms: from stored or internet cameras to serialized
 * JSON, from JSON to a TunnelConfiguration, and between tunnel info and camera links. The
 * out-parameter methods return a boolean for success and hand back the produced link or tunnel
 * info.
 */
using System.Collections.Generic;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Sites.InternetSites.Models;

namespace CameraCompanion.Sites.InternetSites
{
    public interface ITunnelConfigurationHelper
    {
        string TryGetSerializedConfig(StoredCamera camera);
        string TryGetSerializedConfig(InternetCamera camera);
        TunnelConfiguration TryParseTunnelConfig(string json);
        bool HasTunnelAssociation(StoredCamera storedCamera);
        bool TryCreateDeviceLink(TunnelInfo tunnelInfo, out CameraLink link);
        IEnumerable<CameraLink> RemoveTunnelLink(IEnumerable<CameraLink> cameraLinks);
        bool TryParseTunnelInfo(IReadOnlyList<CameraLink> links, out TunnelInfo tunnelInfo);
    }
}
