/*
 * Declares conversions between external device info and camera links: serializing a camera's
 * config, parsing tunnel config from JSON, creating a device link, stripping external device links
 * from a list, and reading external device info back out of links.
 */
using CameraCompanion.Cameras;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Sites.InternetSites.Models;
using System.Collections.Generic;

namespace CameraCompanion.Sites.InternetSites { 
    public interface IExternalDeviceConfigurationHelper { 
        string TryGetSerializedConfig(StoredCamera camera);
        string TryGetSerializedConfig(InternetCamera camera);
        TunnelConfiguration TryParseTunnelConfig(string json);
        bool TryCreateDeviceLink(IExternalDeviceInfo externalDeviceInfo, out CameraLink link);
        IEnumerable<CameraLink> RemoveExternalDeviceLink(IEnumerable<CameraLink> cameraLinks);
        bool TryParseExternalDeviceInfo(IReadOnlyList<CameraLink> links, out IExternalDeviceInfo externalDeviceInfo);
    }
}
