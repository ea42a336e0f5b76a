/*
 * XML-serializable camera record with address, name, id, port, serial number and video source
 * index. The typed Id is not serialized; it is stored as its string form in IdString, which the
 * serializer writes as the Id element.
 */
using System;
using System.Globalization;
using System.Xml.Serialization;

namespace CameraCompanion.Cameras
{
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
            // Guid.Parse throws if IdString is null or not a GUID, so reading Id, including
            // through ToString, requires IdString to be set first.
            get { return new CameraId(Guid.Parse(this.IdString)); }
            set { this.IdString = value.ToString(); }
        }

        [XmlElement("Id")]
        public string IdString { get; set; }

        [XmlElement("Port")]
        public int Port { get; set; }

        [XmlElement("SerialNumber")]
        public string SerialNumber { get; set; }

        [XmlElement("VideoSourceIndex")]
        public uint VideoSourceIndex { get; set; }
        
        public override string ToString()
        {
            // Uses the invariant culture so the port number formats the same on every system,
            // giving "{address}:{port} - {serial}, id={id}".
            return string.Format(CultureInfo.InvariantCulture, "{0}:{1} - {2}, id={3}", this.Address,
                this.Port, this.SerialNumber, this.Id);
        }
    }
}
