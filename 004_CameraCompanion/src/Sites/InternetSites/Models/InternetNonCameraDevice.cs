/*
 * XML record of a device that is not a camera. It is filled either by the serializer through the
 * empty constructor or by copying the fields of a NonCameraDevice.
 */
using System;
using System.Xml.Serialization;

using CameraCompanion.NonCameraDevices;

using Axis.Core.Contracts;
using CameraCompanion.Settings.Models;

namespace CameraCompanion.Sites.InternetSites.Models
{
	[Serializable]
	[XmlRoot("InternetNonCameraDevice")]
	public class InternetNonCameraDevice
	{
		#region Construction
		/// <summary>
		/// Leaves HttpsConfiguration null, so a record read without that element has no HTTPS
		/// setting object.
		/// </summary>
		public InternetNonCameraDevice()
		{
		}

		public InternetNonCameraDevice(NonCameraDevice nonCameraDevice)
		{

			Parameter.RequiresNotNull(nonCameraDevice);

			SerialNumber = nonCameraDevice.SerialNumber;
			Name = nonCameraDevice.Name;
			Address = nonCameraDevice.Address;
			HttpPort = nonCameraDevice.HttpPort;
			HttpsConfiguration = nonCameraDevice.HttpsConfiguration.ToSerializable();
			// The product type is stored as its ToString text, not as the typed value.
			DeviceType = nonCameraDevice.ProductType.ToString();
		}

		#endregion

		#region Properties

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

		#endregion
	}
}
