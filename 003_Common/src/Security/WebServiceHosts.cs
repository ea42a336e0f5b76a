/*
 * XML-serializable host settings: a list of general host strings plus single SOAP and REST host
 * strings, each stored under an element of the same name.
 */
using System;
using System.Xml.Serialization;
using Common.Settings;
using SerializableList = Common.Settings.SerializableList<string>;

namespace Common.Security
{
    [Serializable]
    [XmlRoot("WebServiceHosts")]
    public class WebServiceHosts
    {
        [XmlElement("AxisWebServiceHosts")]
        public SerializableList AxisWebServiceHosts
        {
            get;
            set;
        }

        [XmlElement("AxisSoapWebServiceHost")]
        public string AxisSoapWebServiceHost
        {
            get;
            set;
        }

        /// <summary>
        /// The initializer is the default when the element is missing, and XmlSerializer overwrites
        /// it when the element is present.
        /// </summary>
        [XmlElement("AxisRestWebServiceHost")]
        public string AxisRestWebServiceHost
        {
            get;
            set;
        } = "https://gateway.service.example/oauth1-ext/device-repository/v1";
    }
}
