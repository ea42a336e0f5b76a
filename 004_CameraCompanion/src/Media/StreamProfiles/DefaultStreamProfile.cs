/*
 * Holds a default stream profile in XML-serializable form, with resolution and encoding kept as
 * strings and zip stream settings nested.
 */
using System;
using System.Xml.Serialization;

namespace CameraCompanion.Media.StreamProfiles
{
	/// <summary>
	/// The root element is named StreamProfile, not DefaultStreamProfile.
	/// </summary>
	[Serializable]
	[XmlRootAttribute(nameof(StreamProfile))]
	public class DefaultStreamProfile
	{
		[XmlElement("NamePrefix")]
		public string NamePrefix { get; set; }

		[XmlElement("Id")]
		public string Id { get; set; }

		[XmlElement("Description")]
		public string Description { get; set; }

		[XmlElement("FrameRate")]
		public int FrameRate { get; set; }

		[XmlElement("VideoResolution")]
		public string VideoResolution { get; set; }

		[XmlElement("VideoEncoding")]
		public string VideoEncoding { get; set; }

		[XmlElement("ZipStream")]
		public SerializableZipStreamSettings ZipStreamSettings { get; set; }
	}
}
