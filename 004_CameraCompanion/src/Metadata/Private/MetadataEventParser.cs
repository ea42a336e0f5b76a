/*
 * Turns one metadata XML document into at most one MetadataEvent. ParseDocument parses the text
 * and takes the first Topic element. It then reads the UtcTime and PropertyOperation attributes of
 * Message elements and the SimpleItem pairs under Source, Key and Data. A missing required piece
 * is raised as XmlException, the same type XDocument.Parse throws, so a single catch turns any of
 * them into two warnings and an empty list.
 */
namespace CameraCompanion.Metadata.Private
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Xml;
    using System.Xml.Linq;
    using Axis.Core.Logging;

    internal class MetadataEventParser : IMetadataEventParser
    {
        /// <summary>
        /// Only one Add exists, so the list holds zero or one event however many Message elements
        /// the document has.
        /// </summary>
        public IReadOnlyList<MetadataEvent> ParseDocument(string documentToParse, string serialNumber)
        {
            var metadataEvents = new List<MetadataEvent>();
            try
            {
                var xDocument = XDocument.Parse(documentToParse);

                var topic = GetEventTopic(xDocument);
                var eventTime = GetEventTime(xDocument);
                var propertyOperation = GetPropertyOperation(xDocument);

                var source = GetDictionary(xDocument.Descendants(MetadataConstants.TopicSourceName));
                var key = GetDictionary(xDocument.Descendants(MetadataConstants.TopicKeyName));
                var data = GetDictionary(xDocument.Descendants(MetadataConstants.TopicDataName));

                metadataEvents.Add(new MetadataEvent(serialNumber, topic, eventTime, propertyOperation, source, key, data));
            }
            catch (XmlException e)
            {
                Log.Warn($"Failed to parse metadata document {e}.");
                Log.Warn($"Document: #{documentToParse}#");
            }

            return metadataEvents;
        }

        private static string GetEventTopic(XContainer xdocument)
        {
            // Descendants searches the whole document, so the first Topic element in document
            // order wins and later ones are ignored.
            var topicXElement = xdocument.Descendants(MetadataConstants.WebServiceEventTopicName).FirstOrDefault();

            if (topicXElement is null)
            {
                throw new XmlException($"No element found with name {MetadataConstants.WebServiceEventTopicName}");
            }

            return topicXElement.Value;
        }

        private static DateTime GetEventTime(XContainer xdocument)
        {
            // Only the first UtcTime attribute found across all Message elements is read.
            var timeAttribute = xdocument.Descendants(MetadataConstants.TopicMessageName).Attributes(MetadataConstants.UtcTimeName).FirstOrDefault();

            if (timeAttribute is null)
            {
                throw new XmlException($"No attribute found with name {MetadataConstants.UtcTimeName}");
            }

            // Parsed with DateTimeStyles.AdjustToUniversal, so a trailing Z yields UTC, not local
            // time.
            if (!DateTime.TryParse(timeAttribute.Value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out var eventTime))
            {
                throw new XmlException($"Failed to parse {timeAttribute.Value} as DateTime");
            }

            return eventTime;
        }

        private static string GetPropertyOperation(XContainer xdocument)
        {
            var propertyOperationAttribute = xdocument.Descendants(MetadataConstants.TopicMessageName).Attributes(MetadataConstants.PropertyOperation).FirstOrDefault();

            // A missing attribute gives an empty string rather than null, which MetadataEvent
            // requires.
            return propertyOperationAttribute is null ? string.Empty : propertyOperationAttribute.Value;
        }

        private static Dictionary<string, string> GetDictionary(IEnumerable<XElement> elements)
        {
            // Items under every matching section element merge into one dictionary; for example,
            // two Source elements with one SimpleItem each give a two-entry dictionary.
            var simpleItems = elements.Descendants(MetadataConstants.SimpleItem);

            var dictionary = new Dictionary<string, string>();

            foreach (var element in simpleItems)
            {
                var nameAttribute = element.Attributes().FirstOrDefault(a => a.Name.LocalName.Equals(MetadataConstants.Name));
                var valueAttribute = element.Attributes().FirstOrDefault(a => a.Name.LocalName.Equals(MetadataConstants.Value));

                // One incomplete SimpleItem discards the whole document, not just that item.
                if (nameAttribute is null)
                {
                    throw new XmlException($"No attribute found with name {MetadataConstants.Name}");
                }

                if (valueAttribute is null)
                {
                    throw new XmlException($"No attribute found with name {MetadataConstants.Value}");
                }

                // A repeated item name keeps the last value found.
                dictionary[nameAttribute.Value] = valueAttribute.Value;
            }

            return dictionary;
        }
    }
}
