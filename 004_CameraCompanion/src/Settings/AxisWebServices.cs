/*
 * Provides all web service host addresses as one read-only application setting, built inline in
 * the constructor: a list of interchangeable hosts plus separate SOAP and REST host entries.
 */
using Common.Security;
using Common.Settings;

namespace CameraCompanion.Settings
{
    internal class AxisWebServices : ApplicationReadOnlySetting<WebServiceHosts>, IAxisWebServicesSetting
    {
        /// <summary>
        /// The host list holds three entries in the order written, so anything that walks the list
        /// meets them in that order.
        /// </summary>
        public AxisWebServices()
            : base(new WebServiceHosts
            {
                AxisWebServiceHosts = new SerializableList<string>
                {
                    List =
                    {
                        "https://accws01.accws.vendor.example/",
                        "https://accws02.accws.vendor.example/",
                        "https://accws03.accws.vendor.example/",
                    }
                },
                AxisSoapWebServiceHost = "http://accws.se.vendor.example",
                // The site web service: the cloud stand-in on this machine (stubs/CloudStandIn).
                AxisRestWebServiceHost = "http://127.0.0.1:5080/",
            })
        {
        }
    }
}
