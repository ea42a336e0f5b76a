using System;
using System.Xml.Serialization;

namespace CameraCompanion.Settings
{
    /// <summary>
    /// The high quality timeout as it is written to the settings file (whole seconds, since
    /// XmlSerializer does not write a TimeSpan).
    /// </summary>
    [Serializable]
    [XmlRoot("HighQualityTimeout")]
    public class HighQualityTimeoutSerializable
    {
        public HighQualityTimeoutSerializable()
        {
            HighQualityTimeoutSeconds = 300;
        }

        [XmlElement("Seconds")]
        public int HighQualityTimeoutSeconds { get; set; }

        [XmlIgnore]
        public TimeSpan HighQualityTimeout => TimeSpan.FromSeconds(HighQualityTimeoutSeconds);
    }
}
