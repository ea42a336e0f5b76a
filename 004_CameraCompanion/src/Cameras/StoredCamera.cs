using System.Collections.Generic;
using System.Linq;
using Axis.Core.Contracts;
using CameraCompanion.Settings.Models;
using CameraCompanion.Sites.InternetSites.Models;

namespace CameraCompanion.Cameras
{
    /// <summary>
    /// A camera as the site's camera list stores it: identity, name, where the device is reached
    /// and its links to other devices.
    /// </summary>
    public class StoredCamera
    {
        public StoredCamera(CameraId id, string name, string address, uint port, HttpsConfiguration httpsConfiguration, string serialNumber, uint videoSourceIndex)
            : this(id, name, address, port, httpsConfiguration, serialNumber, videoSourceIndex, new List<CameraLink>())
        {
        }

        public StoredCamera(CameraId id, string name, string address, uint port, HttpsConfiguration httpsConfiguration, string serialNumber, uint videoSourceIndex, IReadOnlyList<CameraLink> links)
        {
            Parameter.RequiresNotNull(serialNumber, nameof(serialNumber));
            Id = id;
            Name = name;
            Address = address;
            Port = port;
            HttpsConfiguration = httpsConfiguration ?? HttpsConfiguration.NotConfigured;
            SerialNumber = serialNumber;
            VideoSourceIndex = videoSourceIndex;
            CameraLinks = links ?? new List<CameraLink>();
        }

        public StoredCamera(Camera camera, string address, uint port, HttpsConfiguration httpsConfiguration, List<CameraLink> links)
            : this(camera.Id, camera.Name, address, port, httpsConfiguration, camera.SerialNumber, camera.VideoSourceIndex, links)
        {
        }

        /// <summary>
        /// A camera first met in a cloud site gets a new id; the manual address wins over the
        /// local one, and the host name is the last resort.
        /// </summary>
        public StoredCamera(InternetCamera camera)
            : this(
                CameraId.NewId(),
                camera.Name,
                !string.IsNullOrEmpty(camera.ManualAddress) ? camera.ManualAddress : camera.LocalAddress?.ToString() ?? camera.HostName,
                !string.IsNullOrEmpty(camera.ManualAddress) ? camera.ManualPort : camera.LocalPort ?? 80u,
                camera.HttpsConfiguration,
                camera.SerialNumber,
                camera.VideoSource,
                camera.CameraLinks)
        {
        }

        public StoredCamera(CameraSerializable camera)
            : this(
                camera.Id,
                camera.Name,
                camera.Address,
                camera.Port,
                camera.HttpsConfigurationSerializable != null ? new HttpsConfiguration(camera.HttpsConfigurationSerializable) : HttpsConfiguration.NotConfigured,
                camera.SerialNumber,
                camera.VideoSourceIndex,
                camera.CameraLinks.Select(link => link.ToCameraLink()).ToList())
        {
        }

        public CameraId Id { get; }

        public string Name { get; }

        public string Address { get; }

        public uint Port { get; }

        public HttpsConfiguration HttpsConfiguration { get; }

        public string SerialNumber { get; }

        public uint VideoSourceIndex { get; }

        public IReadOnlyList<CameraLink> CameraLinks { get; }

        public override string ToString() => $"{Name} ({Address}:{Port}, {SerialNumber}:{VideoSourceIndex}, id={Id})";
    }
}
