using System;
using System.Xml.Serialization;
using Axis.Core.Contracts;
using CameraCompanion.NonCameraDevices;

namespace CameraCompanion.Settings.Models
{
    /// <summary>
    /// A non-camera device (recorder, door station ...) of the site's device list as it is written to
    /// the settings file.
    /// </summary>
    [Serializable]
    [XmlRoot("NonCameraDevice")]
    public class NonCameraDeviceSerializable
    {
        /// <summary>
        /// Parameterless constructor required by XmlSerializer.
        /// </summary>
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

        [XmlElement("Type")]
        public string DeviceType { get; set; }
    }
}
