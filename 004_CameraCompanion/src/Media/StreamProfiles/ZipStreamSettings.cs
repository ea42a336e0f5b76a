/*
 * Holds ZipStream settings in two forms: a mutable class that XmlSerializer maps to a ZipStream
 * element, and an immutable class fixed by its constructor.
 */
using System;
using System.Xml.Serialization;

namespace CameraCompanion.Media.StreamProfiles
{
    /// <summary>
    /// XmlType names the element ZipStream instead of the class name, and each XmlElement keeps a
    /// child element per property. XmlSerializer relies on the public setters and the implicit
    /// parameterless constructor.
    /// </summary>
    [Serializable, XmlType("ZipStream")]
    public class SerializableZipStreamSettings
    {
        [XmlElement("Strength")]
        public int Strength { get; set; }
        [XmlElement("GopMode")]
        public string GopMode { get; set; }
        [XmlElement("MaxGopLength")]
        public int MaxGopLength { get; set; }
        [XmlElement("FpsMode")]
        public string FpsMode { get; set; }
        [XmlElement("FrameSkipMode")]
        public string FrameSkipMode { get; set; }
    }

    public class ZipStreamSettings
    {
        /// <summary>
        /// Stores the arguments as given, without validation.
        /// </summary>
        public ZipStreamSettings(int strength, string gopMode, int maxGopLength, string fpsMode, string frameSkipMode)
        {
            this.Strength = strength;
            this.GopMode = gopMode;
            this.MaxGopLength = maxGopLength;
            this.FpsMode = fpsMode;
            this.FrameSkipMode = frameSkipMode;
        }

        public string FrameSkipMode { get; }
        public int Strength { get; }
        public string GopMode { get; }
        public int MaxGopLength { get; }
        public string FpsMode { get; }
    }
}
