/*
 * XML-serializable record of one camera in the stored camera list: its address, port, name,
 * serial, video source, HTTPS and tunnel settings, and links. The typed Id is not serialized
 * itself. It reads and writes IdString, so the XML carries the GUID as text in the Id element.
 */
using System;
using System.Globalization;
using System.Xml.Serialization;
using System.Collections.Generic;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.Serializable;
using CameraCompanion.Sites.InternetSites.Models;

// The camera list (Settings' CameraList, CameraListSettingService) stores this type under Settings.Models.
namespace CameraCompanion.Settings.Models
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
			get
			{
				// Guid.Parse throws if IdString is null or not a GUID, for example when an entry
				// has no Id element.
				return new CameraId(Guid.Parse(IdString));
			}

			set
			{
				IdString = value.ToString();
			}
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

		/// <summary>
		/// IsNullable = true writes a null tunnel as an element marked xsi:nil instead of leaving
		/// the element out.
		/// </summary>
		[XmlElement("Tunnel", IsNullable = true)]
		public TunnelInfoSerializable TunnelInfo { get; set; }

		[XmlArray("Links")]
		public List<CameraLinkSerializable> CameraLinks { get; set; } = new List<CameraLinkSerializable>();

		public override string ToString()
		{
			// Invariant culture keeps the port formatted the same on every locale. Reading Id here
			// throws when IdString is not a valid GUID.
			return string.Format(CultureInfo.InvariantCulture, "{0}:{1} - {2}, id={3}", this.Address, this.Port, this.SerialNumber, this.Id);
		}
	}
}
