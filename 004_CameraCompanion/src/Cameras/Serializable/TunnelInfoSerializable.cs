/*
 * XML shape of a tunnel: a Tunnel root holding SerialNumber and Port elements.
 */
namespace CameraCompanion.Cameras.Serializable
{
    using System;
    using System.Xml.Serialization;

    [Serializable]
    [XmlRoot("Tunnel")]
    public class TunnelInfoSerializable
    {
        [XmlElement("SerialNumber")]
        public string SerialNumber { get; set; }

        [XmlElement("Port")]
        public uint Port { get; set; }
    }
}
