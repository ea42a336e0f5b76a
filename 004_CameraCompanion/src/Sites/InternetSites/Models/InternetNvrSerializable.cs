/*
 * Mutable XML form of an internet NVR, stored under an InternetNvr root with one element per
 * property. XmlSerializer needs the parameterless constructor; the other copies an existing NVR
 * and rejects null.
 */
using System;
using System.Xml.Serialization;
using Axis.Core.Contracts;
using Axis.Core.Contracts.Private;

namespace CameraCompanion.Sites.InternetSites.Models
{
    [Serializable]
    [XmlRoot("InternetNvr")]
    public class InternetNvrSerializable
    {
        public InternetNvrSerializable()
        {
        }

        public InternetNvrSerializable(InternetNvr nvr)
        {
            Parameter.RequiresNotNull(nvr, nameof(nvr));

            SerialNumber = nvr.SerialNumber;
            Address = nvr.Address;
            Port = nvr.Port;
        }

        [XmlElement("SerialNumber")]
        public string SerialNumber { get; set; }

        [XmlElement("Address")]
        public string Address { get; set; }

        [XmlElement("Port")]
        public uint Port { get; set; }
    }
}
