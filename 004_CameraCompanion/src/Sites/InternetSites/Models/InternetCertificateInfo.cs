/*
 * XML record that pairs a device serial number with a public key text, so the pair can be stored
 * and read back.
 */
using System;
using System.Xml.Serialization;

using Axis.Core.Contracts;

namespace CameraCompanion.Sites.InternetSites.Models
{
	[Serializable]
	[XmlRoot("InternetCertificateInfo")]
	public class InternetCertificateInfo
	{
		#region Construction

		/// <summary>
		/// The parameterless constructor lets the XML serializer create the object and then set
		/// both properties.
		/// </summary>
		public InternetCertificateInfo()
		{
		}

		public InternetCertificateInfo(string serialNumber, string publicKey)
		{
			Parameter.RequiresNotNullOrWhiteSpace(serialNumber);
			Parameter.RequiresNotNullOrWhiteSpace(serialNumber);

			SerialNumber = serialNumber;
			PublicKey = publicKey;
		}

		#endregion
		
		#region Properties

		[XmlElement("SerialNumber")]
		public string SerialNumber { get; set; }
		
		[XmlElement("PublicKey")]
		public string PublicKey { get; set; }

		#endregion
	}
}
