/*
 * Holds the three reconnection back-off intervals as an XML-serializable settings object. Each
 * TimeSpan property is hidden from the serializer and stored in a matching string property, which
 * is what actually gets read and written. The constructor sets defaults of 2 seconds, 30 seconds
 * and 5 minutes. Deserialization then overwrites any string whose element is present.
 */
namespace CameraCompanion.Media.Video.Private
{
	using System;
	using System.Globalization;
	using System.Xml.Serialization;

	[Serializable]
	[XmlRoot("ConnectionConfiguration")]
	public class ConnectionConfiguration
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ConnectionConfiguration"/> class.
		/// </summary>
		public ConnectionConfiguration()
		{
			// Default values
			this.ShortReconnectionInterval = TimeSpan.FromSeconds(2);
			this.NormalReconnectionInterval = TimeSpan.FromSeconds(30);
			this.LongReconnectionInterval = TimeSpan.FromMinutes(5);
		}

		/// <summary>
		/// The value lives only in ShortReconnectionIntervalString, so every get parses the string
		/// again and every set reformats it.
		/// </summary>
		[XmlIgnore]
		public TimeSpan ShortReconnectionInterval
		{
			get => ParseInterval(this.ShortReconnectionIntervalString);
			set => this.ShortReconnectionIntervalString = FormatInterval(value);
		}

		/// <summary>
		/// Serialized under the element name ShortReconnectionInterval; for example, the default of
		/// two seconds is written as 00:00:02.
		/// </summary>
		[XmlElement("ShortReconnectionInterval")]
		public string ShortReconnectionIntervalString { get; set; }

		[XmlIgnore]
		public TimeSpan NormalReconnectionInterval
		{
			get => ParseInterval(this.NormalReconnectionIntervalString);
			set => this.NormalReconnectionIntervalString = FormatInterval(value);
		}

		[XmlElement("NormalReconnectionInterval")]
		public string NormalReconnectionIntervalString { get; set; }

		[XmlIgnore]
		public TimeSpan LongReconnectionInterval
		{
			get => ParseInterval(this.LongReconnectionIntervalString);
			set => this.LongReconnectionIntervalString = FormatInterval(value);
		}

		[XmlElement("LongReconnectionInterval")]
		public string LongReconnectionIntervalString { get; set; }

		/// <summary>
		/// Parses with the invariant culture so that it accepts exactly what FormatInterval writes.
		/// TimeSpan.Parse throws on a null or malformed string, so a bad element surfaces on the
		/// first property read.
		/// </summary>
		private static TimeSpan ParseInterval(string intervalString)
		{
			return TimeSpan.Parse(intervalString, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// The "c" constant format ignores culture; for example, 5 minutes becomes 00:05:00 and 26
		/// hours becomes 1.02:00:00.
		/// </summary>
		private static string FormatInterval(TimeSpan interval)
		{
			return interval.ToString("c", CultureInfo.InvariantCulture);
		}
	}
}
