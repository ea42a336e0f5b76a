/*
 * Defines an XML-serializable pair of whole-number buffer lengths, written as a BufferDurations
 * root with PreBuffer and PostBuffer elements.
 */
using System;
using System.Xml.Serialization;

namespace CameraCompanion.Recordings.ActionRules.Private
{
    [Serializable]
    [XmlRoot("BufferDurations")]
    public class BufferDurationsSerializable
    {
        [XmlElement("PreBuffer")]
        public int PreBuffer { get; set; }

        [XmlElement("PostBuffer")]
        public int PostBuffer { get; set; }
    }
}
