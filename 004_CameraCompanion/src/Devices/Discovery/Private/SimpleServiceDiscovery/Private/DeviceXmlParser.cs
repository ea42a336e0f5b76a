/*
 * Builds a DiscoveredSsdpDevice from a device description XML document read from sourceUri.
 * GetDevice parses the text, collects every element whose local name is one of the nine wanted
 * names, and GetElementValue picks each field from that list. A missing element yields an empty
 * string, so the device's non-null requirements are always met, and XML syntax errors are rethrown
 * as SsdpException carrying the source URI.
 */
namespace CameraCompanion.Devices.Discovery.Private.SimpleServiceDiscovery.Private
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Xml;
    using System.Xml.Linq;

    internal class DeviceXmlParser : IDeviceXmlParser
    {
        private const string FriendlyName = "friendlyName";
        private const string Manufacturer = "manufacturer";
        private const string PresentationUrl = "presentationURL";
        private const string ModelName = "modelName";
        private const string UrlBase = "URLBase";
        private const string Name = "UDN";
        private const string SerialNumber = "serialNumber";
        private const string ServiceType = "serviceType";
        private const string ModelDescription = "modelDescription";

        /// <summary>
        /// Matched against local names, so the XML namespace on the elements does not affect the
        /// lookup; matching here is exact and case-sensitive.
        /// </summary>
        private static readonly IEnumerable<string> Names = new[]
        {
            DeviceXmlParser.FriendlyName,
            DeviceXmlParser.Manufacturer,
            DeviceXmlParser.PresentationUrl,
            DeviceXmlParser.ModelName,
            DeviceXmlParser.UrlBase,
            DeviceXmlParser.Name,
            DeviceXmlParser.SerialNumber,
            DeviceXmlParser.ServiceType,
            DeviceXmlParser.ModelDescription
        };

        /// <summary>
        /// sourceUri is passed through unchanged as the description address and is otherwise used
        /// only in the error message; the serial number is upper-cased before it is stored.
        /// </summary>
        public DiscoveredSsdpDevice GetDevice(string deviceDescriptionXml, Uri sourceUri)
        {
            try
            {
                var xmlDocument = XDocument.Parse(deviceDescriptionXml);

                var elements = DeviceXmlParser.GetElements(xmlDocument, DeviceXmlParser.Names).ToList();

                return new DiscoveredSsdpDevice(
                    DeviceXmlParser.GetElementValue(elements, DeviceXmlParser.FriendlyName),
                    DeviceXmlParser.GetElementValue(elements, DeviceXmlParser.Manufacturer),
                    DeviceXmlParser.GetElementValue(elements, DeviceXmlParser.PresentationUrl),
                    sourceUri,
                    DeviceXmlParser.GetElementValue(elements, DeviceXmlParser.ModelName),
                    DeviceXmlParser.GetElementValue(elements, DeviceXmlParser.ModelDescription),
                    DeviceXmlParser.GetElementValue(elements, DeviceXmlParser.Name),
                    DeviceXmlParser.GetElementValue(elements, DeviceXmlParser.UrlBase),
                    DeviceXmlParser.GetElementValue(elements, DeviceXmlParser.SerialNumber).ToUpperInvariant(),
                    DeviceXmlParser.GetElementValue(elements, DeviceXmlParser.ServiceType)
                );
            }
            catch (XmlException e)
            {
                throw new SsdpException(
                    string.Format(CultureInfo.InvariantCulture, "Error when parsing XML document from {0}.", sourceUri),
                    e
                );
            }
        }

        /// <summary>
        /// Returns the first element in document order whose local name matches ignoring case, so a
        /// repeated name, such as one in a nested element, loses to the earlier one. With no match,
        /// a new empty element supplies an empty string; Value joins all descendant text.
        /// </summary>
        private static string GetElementValue(IEnumerable<XElement> elements, string name)
        {
            return
                (elements.FirstOrDefault(element =>
                    string.Compare(element.Name.LocalName, name, StringComparison.OrdinalIgnoreCase) == 0) ??
                 new XElement(name)).Value;
        }

        private static IEnumerable<XElement> GetElements(XDocument document, IEnumerable<string> elementNames)
        {
            return document?.Descendants()
                .Where(n => n.NodeType == XmlNodeType.Element && elementNames.Contains(n.Name.LocalName))
                ?? new XElement[0];
        }
    }
}
