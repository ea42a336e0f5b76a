using System;
using System.Globalization;
using System.Xml.Serialization;

namespace CameraCompanion.RemoteAccess
{
	/// <summary>
	/// A class that can be serialized for saving the settings for remote access to the application state. The serializer
	/// can only serialize properties with a public get and set accessor. In order to serialize properties with types that
	/// the serializer does not understand, the property is typically moved to a different type (e.g. in order to
	/// serialize a Version type) and a property that the serializer understands is added. The XmlSerializer will then
	/// serialize the type string representation from the property of the original type, and convert this property when
	/// deserializing again.
	/// </summary>
	[Serializable]
	[XmlRoot("Settings")]
	public class RemoteAccessSettingsSerializable
	{
		[XmlIgnore]
		public Version LatestAccVersionRemoteAccessUpgraded { get; set; }

		/// <summary>
		/// Surrogate for the Version property, which XmlSerializer cannot handle, written under the
		/// original element name.
		/// </summary>
		[XmlElement("LatestAccVersionRemoteAccessUpgraded")]
		public string SerializedLatestAcapUpgradeVersion
		{
			// Throws if the version is null, so it must be set before serializing.
			get => LatestAccVersionRemoteAccessUpgraded.ToString();
			// Parsing needs at least "major.minor", for example "4.2"; a malformed string throws
			// while deserializing.
			set => LatestAccVersionRemoteAccessUpgraded = new Version(value);
		}

		public override string ToString()
		{
			// Shows only major and minor, so 4.2.1 prints as "4.2"; the call throws if the version
			// is null or has fewer than two parts.
			return string.Format(CultureInfo.InvariantCulture, "LatestAccVersionRemoteAccessUpgraded: {0}", LatestAccVersionRemoteAccessUpgraded.ToString(2));
		}
	}
}
