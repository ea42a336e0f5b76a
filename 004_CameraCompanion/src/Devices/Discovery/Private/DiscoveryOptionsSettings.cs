/*
 * XML-serializable discovery settings holding the address filter pattern. Filter starts as an
 * empty string, so a document without that element leaves it empty rather than null.
 */
namespace CameraCompanion.Devices.Discovery.Private
{
    using System;
    using System.Xml.Serialization;

    [Serializable]
    [XmlRootAttribute("DiscoveryOptionsSettings")]
    public class DiscoveryOptionsSettings
    {
        public DiscoveryOptionsSettings()
        {
            Filter = string.Empty;
        }

        [XmlElement("Filter")]
        public string Filter { get; set; }
    }
}
