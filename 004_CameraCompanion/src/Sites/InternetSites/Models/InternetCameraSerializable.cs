/*
 * XML form of an internet camera. Addresses and ports are stored as strings in the serialized
 * elements. The typed IPAddress and nullable port properties are ignored by the serializer; they
 * parse those strings on each read and format them on each write.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Net;
using System.Xml.Serialization;

using CameraCompanion.Settings.Models;

namespace CameraCompanion.Sites.InternetSites.Models
{
	[Serializable]
	[XmlRoot("InternetCamera")]
	public class InternetCameraSerializable
	{
		#region Operations

		public override string ToString()
		{
			// Invariant culture keeps the text the same on every machine, and a null address or
			// port prints as empty text.
			return string.Format(CultureInfo.InvariantCulture, "Serial: {0}, Local address {1}:{2}, External address {3}:{4}, hostname={5}",
				SerialNumber, LocalAddress, LocalPort, ExternalAddress, ExternalPort, HostName);
		}

		private static string GetAddressStringOrNull(IPAddress address)
		{
			return address?.ToString();
		}

		private static IPAddress GetIpAddressOrNull(string address)
		{
			// A null string is replaced by empty text, which fails to parse, so both null and
			// unparseable input yield a null address.
			return IPAddress.TryParse(address ?? string.Empty, out IPAddress a) ? a : null;
		}

		private static string GetPortStringOrNull(uint? port)
		{
			return port?.ToString(CultureInfo.InvariantCulture);
		}
		
		private static uint? GetPortOrNull(string port)
		{
			// For example, "8080" gives 8080, while null, empty, negative or non-numeric text
			// gives null instead of an error.
			return uint.TryParse(port, out uint p) ? p : (uint?)null;
		}

		#endregion

		#region Properties

		[XmlElement("SerialNumber")]
		public string SerialNumber { get; set; }

		[XmlElement("VideoSourceIndex")]
		public uint VideoSourceIndex { get; set; }

		[XmlElement("Name")]
		public string Name { get; set; }

		[XmlElement("HostName")]
		public string HostName { get; set; }
		
		[XmlIgnore]
		public IPAddress LocalAddress
		{
			get => GetIpAddressOrNull(LocalAddressString);
			set => LocalAddressString = GetAddressStringOrNull(value);
		}

		/// <summary>
		/// The element name differs from the property name, so changing it changes the stored XML,
		/// and existing files would no longer fill this property.
		/// </summary>
		[XmlElement("localAddressInOriginalSite")]
		public string LocalAddressString { get; set; }

		[XmlIgnore]
		public uint? LocalPort
		{
			get => GetPortOrNull(LocalPortString);
			set => LocalPortString = GetPortStringOrNull(value);
		}

		[XmlElement("LocalPort")]
		public string LocalPortString { get; set; }

		[XmlIgnore]
		public IPAddress ExternalAddress
        {
			get => GetIpAddressOrNull(ExternalAddressString);
			set => ExternalAddressString = GetAddressStringOrNull(value);
		}

		[XmlElement("ExternalAddress")]
		public string ExternalAddressString { get; set; }

		[XmlIgnore]
		public uint? ExternalPort
		{
			get => GetPortOrNull(ExternalPortString);
			set => ExternalPortString = GetPortStringOrNull(value);
		}

		[XmlElement("ExternalPort")]
		public string ExternalPortString { get; set; }

		[XmlElement("ManualAddress")]
		public string ManualAddress { get; set; }

		[XmlElement("ManualPort")]
		public uint ManualPort { get; set; }

		[XmlElement("HttpsConfiguration")]
		public HttpsConfigurationSerializable HttpsConfiguration { get; set; } = new HttpsConfigurationSerializable();
		
		[XmlArray("Links"), XmlArrayItem(typeof(CameraLinkSerializable), ElementName = "Link")]
		public Collection<CameraLinkSerializable> Links { get; } = new Collection<CameraLinkSerializable>();

		#endregion
	}
}
