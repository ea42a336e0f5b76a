/*
 * XML-serializable settings holding a list of web service hosts and separate SOAP and REST host
 * strings. Only the REST host has a default, which is kept when the XML omits that element.
 */
using System;
using System.Xml.Serialization;
using Common.Settings;


namespace CameraCompanion.RemoteAccess.Private.AxisWebHostAddresses
{
    [Serializable]
    [XmlRoot("WebServiceHosts")]
    public class WebServiceHosts
    {
        [XmlElement("AxisWebServiceHosts")]
        public SerializableList<string> AxisWebServiceHosts { get; set; }

        [XmlElement("AxisSoapWebServiceHost")]
        public string AxisSoapWebServiceHost { get; set; }

        [XmlElement("AxisRestWebServiceHost")]
        public string AxisRestWebServiceHost { get; set; } = "https://gateway.api.example/oauth1-ext/device-repository/v1";
    }
}
