/*
 * Mutable XML form of a camera link, written as a Link element whose Type element holds the link
 * type; ToCameraLink rebuilds the immutable CameraLink.
 */
using System;
using System.Xml.Serialization;

namespace CameraCompanion.Sites.InternetSites.Models
{
	[Serializable]
	[XmlRoot("Link")]
	public class CameraLinkSerializable
	{
		#region Operations

		public CameraLink ToCameraLink()
		{
			return new CameraLink(SerialNumber, LinkType, Info);
		}

		#endregion

		#region Properties

		[XmlElement("SerialNumber")]
		public string SerialNumber { get; set; }

		[XmlElement("Type")]
		public string LinkType { get; set; }

		[XmlElement("Info")]
		public string Info { get; set; }

		#endregion
	}
}
