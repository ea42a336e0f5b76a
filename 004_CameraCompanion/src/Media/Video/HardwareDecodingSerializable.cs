/*
 * XML-serializable hardware decoding setting: root HardwareDecoding, with elements Enabled and
 * AdapterId mapped to the two properties.
 */
using System;

namespace CameraCompanion.Media.Video
{
    [Serializable, System.Xml.Serialization.XmlRoot("HardwareDecoding")]
    public class HardwareDecodingSerializable
    {
        [System.Xml.Serialization.XmlElement("Enabled")]
        public bool IsEnabled { get; set; }

        [System.Xml.Serialization.XmlElement("AdapterId")]
        public UInt32 AdapterId { get; set; }
    }
}
