using CameraCompanion.Cameras;
using System;
using System.Xml.Serialization;

namespace CameraCompanion.Media.StreamProfiles
{
	/// <summary>
	/// Saved per camera through XmlSerializer, which needs the public parameterless constructor.
	/// </summary>
	[SerializableAttribute()]
	[XmlRootAttribute(nameof(CameraAspectRatio))]
	public class CameraAspectRatio
	{
		public CameraAspectRatio()
		{
		}

		public CameraAspectRatio(CameraId id, AspectRatio aspectRatio)
		{
			Id = id;
			AspectRatio = aspectRatio;
		}

		/// <summary>
		/// The id of the camera
		/// </summary>
		[XmlIgnore]
		public CameraId Id { get => new(Guid.Parse(IdString)); set => IdString = value.ToString(); }

		/// <summary>
		/// The id of the camera
		/// </summary>
		[XmlElement("Id")]
		public string IdString { get; set; }

		/// <summary>
		/// The aspect ratio selected for the associated camera
		/// </summary>
		[XmlElement("AspectRatio")]
		public AspectRatio AspectRatio { get; set; }
	}
}
