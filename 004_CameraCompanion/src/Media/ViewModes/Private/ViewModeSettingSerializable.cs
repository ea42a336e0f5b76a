/*
 * One XML "SelectedViewMode" entry that stores the camera id as a string. CameraId parses IdString
 * as a Guid on every get, so a null or non-Guid string throws.
 */
namespace CameraCompanion.Media.ViewModes.Private
{
	using System;
	using System.Xml.Serialization;

	using CameraCompanion.Cameras;

	[Serializable]
	[XmlType("SelectedViewMode")]
	public class ViewModeSettingSerializable : IEquatable<ViewModeSettingSerializable>
	{
		[XmlIgnore]
		public CameraId CameraId
		{
			get => new CameraId(Guid.Parse(this.IdString));
			set => this.IdString = value.ToString();
		}

		[XmlElement("CameraId")]
		public string IdString { get; set; }

		[XmlElement("AreaIdentifier")]
		public string AreaIdentifier { get; set; }

		[XmlElement("ViewMode")]
		public ViewMode ViewMode { get; set; }

		/// <summary>
		/// ViewMode is ignored, so two entries for the same camera and area are equal. A null
		/// argument equals an entry whose IdString and AreaIdentifier are both null. List.Remove
		/// uses this method.
		/// </summary>
		public bool Equals(ViewModeSettingSerializable other)
		{
			return string.Equals(this.IdString, other?.IdString) && string.Equals(this.AreaIdentifier, other?.AreaIdentifier);
		}
	}
}
