using System;
using System.Xml.Serialization;
using Axis.Core.Contracts;
using CameraCompanion.NonCameraDevices;

namespace CameraCompanion.Settings.Models
{
    /// <summary>
    /// A non-camera device as written to the settings file. Two entries are equal when their serial
    /// numbers are, so a list union keeps one entry per device.
    /// </summary>
    [Serializable]
    public class NonCameraDeviceSerializable
    {
        public NonCameraDeviceSerializable()
        {
        }

        public NonCameraDeviceSerializable(NonCameraDevice nonCameraDevice)
        {
            Parameter.RequiresNotNull(nonCameraDevice);

            SerialNumber = nonCameraDevice.SerialNumber;
            Name = nonCameraDevice.Name;
            Address = nonCameraDevice.Address;
            HttpPort = nonCameraDevice.HttpPort;
            HttpsConfiguration = nonCameraDevice.HttpsConfiguration.ToSerializable();
            DeviceType = nonCameraDevice.ProductType.ToString();
        }

        [XmlElement("SerialNumber")]
        public string SerialNumber { get; set; }

        [XmlElement("Name")]
        public string Name { get; set; }

        [XmlElement("Address")]
        public string Address { get; set; }

        [XmlElement("HttpPort")]
        public uint HttpPort { get; set; }

        [XmlElement("HttpsConfiguration")]
        public HttpsConfigurationSerializable HttpsConfiguration { get; set; }

        [XmlElement("DeviceType")]
        public string DeviceType { get; set; }

        public override bool Equals(object obj) => obj is NonCameraDeviceSerializable other && other.SerialNumber == SerialNumber;

        public override int GetHashCode() => SerialNumber?.GetHashCode() ?? 0;
    }
}
