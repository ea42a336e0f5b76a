/*
 * XML-serializable streaming settings whose defaults are set in the constructor and kept for any
 * element missing from the XML. The timeouts are serialized as strings, and the TimeSpan
 * properties convert to and from those strings on every access.
 */
using System;
using System.Globalization;
using System.Xml.Serialization;

namespace CameraCompanion.Media.Streaming
{
    [Serializable]
    [XmlRoot("MediaStreamingConfiguration")]
    public class MediaStreamingConfiguration
    {
        public MediaStreamingConfiguration()
        {
            ConnectTimeout = TimeSpan.FromSeconds(15);
            KeepConnectionTimeout = TimeSpan.FromSeconds(35);
            MaxNumberBufferedFrames = 200;
            MaxRtpSequenceNumberGap = 2500;
        }

        [XmlIgnore]
        public TimeSpan ConnectTimeout
        {
            // This parses on every read. The constant format that TimeSpan.ToString writes, such
            // as 00:00:15, parses back with the invariant culture. A null or malformed string
            // edited into the XML throws here, not during deserialization.
            get { return TimeSpan.Parse(ConnectTimeoutString, CultureInfo.InvariantCulture); }
            set { ConnectTimeoutString = value.ToString(); }
        }

        /// <summary>
        /// This string is the serialized form; setting it directly skips any TimeSpan parsing until
        /// the next read of ConnectTimeout.
        /// </summary>
        [XmlElement("ConnectTimeout")]
        public string ConnectTimeoutString { get; set; }

        [XmlIgnore]
        public TimeSpan KeepConnectionTimeout
        {
            get { return TimeSpan.Parse(KeepConnectionTimeoutString, CultureInfo.InvariantCulture); }
            set { KeepConnectionTimeoutString = value.ToString(); }
        }

        [XmlElement("KeepConnectionTimeout")]
        public string KeepConnectionTimeoutString { get; set; }

        /// <summary>
        /// Gets or sets the max number of buffered frames.
        /// </summary>
        [XmlElement("MaxNumberBufferedFrames")]
        public int MaxNumberBufferedFrames { get; set; }

        /// <summary>
        /// Gets or sets the maximum RTP sequence number gap allowed for each session.
        /// </summary>
        [XmlElement("MaxRtpSequenceNumberGap")]
        public int MaxRtpSequenceNumberGap { get; set; }
    }
}
