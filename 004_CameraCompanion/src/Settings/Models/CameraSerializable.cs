using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Serialization;
using CameraCompanion.Cameras;
using CameraCompanion.Sites.InternetSites.Models;

namespace CameraCompanion.Settings.Models
{
    /// <summary>
    /// A camera of the site's camera list as it is written to the settings file.
    /// </summary>
    [Serializable]
    [XmlRoot("Camera")]
    public class CameraSerializable
    {
        [XmlElement("Address")]
        public string Address { get; set; }

        [XmlElement("Name")]
        public string Name { get; set; }

        [XmlIgnore]
        public CameraId Id
        {
            get { return new CameraId(Guid.Parse(this.IdString)); }
            set { this.IdString = value.ToString(); }
        }

        [XmlElement("Id")]
        public string IdString { get; set; }

        [XmlElement("Port")]
        public uint Port { get; set; }

        [XmlElement("Https")]
        public HttpsConfigurationSerializable HttpsConfigurationSerializable { get; set; }

        [XmlElement("SerialNumber")]
        public string SerialNumber { get; set; }

        [XmlElement("VideoSourceIndex")]
        public uint VideoSourceIndex { get; set; }

        [XmlArray("Links")]
        public List<CameraLinkSerializable> CameraLinks { get; set; } = new List<CameraLinkSerializable>();

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}:{1} - {2}, id={3}", this.Address,
                this.Port, this.SerialNumber, this.Id);
        }
    }
}
