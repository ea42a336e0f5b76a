/*
 * XML-serialized update-check settings with enabled-by-default and a once-a-day interval.
 */
using System;
using System.Xml.Serialization;

namespace CameraCompanion.ApplicationStartup.Services.Private
{
    [Serializable]
    [XmlRoot("AutomaticCheckForUpdateSettings")]
    public class AutomaticCheckForUpdateSettings
    {
        /// <summary>
        /// XmlSerializer calls this constructor and then sets only the elements present in the XML,
        /// so any element left out keeps its default here.
        /// </summary>
        public AutomaticCheckForUpdateSettings()
        {
            IsEnabled = true;
            MinutesBetweenChecks = 1440; // 24 hours
        }

        [XmlElement("IsEnabled")]
        public bool IsEnabled { get; set; }

        [XmlElement("MinutesBetweenChecks")]
        public int MinutesBetweenChecks { get; set; }
    }
}
