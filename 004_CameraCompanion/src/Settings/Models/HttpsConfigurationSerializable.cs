using System;
using System.Xml.Serialization;

namespace CameraCompanion.Settings.Models
{
    /// <summary>
    /// The HTTPS port of a device and whether HTTPS is set up on it, as written to the settings file.
    /// </summary>
    [Serializable]
    public class HttpsConfigurationSerializable
    {
        public HttpsConfigurationSerializable()
        {
        }

        public HttpsConfigurationSerializable(uint port, bool isConfigured)
        {
            Port = port;
            IsConfigured = isConfigured;
        }

        [XmlElement("Port")]
        public uint Port { get; set; }

        [XmlElement("IsConfigured")]
        public bool IsConfigured { get; set; }
    }
}
