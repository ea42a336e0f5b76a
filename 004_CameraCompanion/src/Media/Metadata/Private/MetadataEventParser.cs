/*
 * Parses one camera metadata XML document into at most one MetadataEvent. ParseDocument reads the
 * first topic element and the first UtcTime attribute on a message element. It also collects the
 * SimpleItem name-value pairs under every Source, Key and Data element, then builds one event with
 * the given serial number. Every failure surfaces as an XmlException: malformed XML, a missing
 * topic or time, an unparseable time, or a SimpleItem lacking Name or Value. ParseDocument logs
 * that exception and returns an empty list instead of throwing.
 */
using Axis.Core.Globalization;
using Axis.Core.Logging;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace CameraCompanion.Media.Metadata.Private
{
    internal class MetadataEventParser : IMetadataEventParser
    {
        public IReadOnlyList<MetadataEvent> ParseDocument(string documentToParse, string serialNumber)
        {
            var metadataEvents = new List<MetadataEvent>();
            try
            {
                var xDocument = XDocument.Parse(documentToParse);
                var eventTopic = GetEventTopic(xDocument);
                var eventTime = GetEventTime(xDocument);
                // Descendants collects matching elements anywhere in the document, so items from
                // several Source elements merge into one dictionary.
                var sourceNames = GetDictionary(xDocument.Descendants(MetadataConstants.TopicSourceName));
                var keys = GetDictionary(xDocument.Descendants(MetadataConstants.TopicKeyName));
                var data = GetDictionary(xDocument.Descendants(MetadataConstants.TopicDataName));

                metadataEvents.Add(new MetadataEvent(serialNumber, eventTopic, eventTime, sourceNames, keys, data));
            }
            catch (XmlException e)
            {
                Log.Warn($"Failed to parse metadata document {e}.");
                Log.Warn($"Document: #{documentToParse}#");
            }

            return metadataEvents;
        }

        private static string GetEventTopic(XContainer xDocument)
        {
            var topicElement = xDocument.Descendants(MetadataConstants.WebServiceEventTopicName).FirstOrDefault();
            if (topicElement == null)
            {
                throw new XmlException($"No element found with name {MetadataConstants.WebServiceEventTopicName}");
            }

            return topicElement.Value;
        }

        private static DateTime GetEventTime(XContainer xDocument)
        {
            // Attributes is applied across all message elements, so the first UtcTime found in
            // document order wins.
            var timeAttribute = xDocument.Descendants(MetadataConstants.TopicMessageName).Attributes(MetadataConstants.UtcTimeName).FirstOrDefault();
            if (timeAttribute == null)
            {
                throw new XmlException($"No attribute found with name {MetadataConstants.UtcTimeName}");
            }

            DateTime eventTime;
            // AdjustToUniversal converts a time that carries an offset to UTC. For example, 12:00
            // with a +02:00 offset becomes 10:00.
            if (!DateTime.TryParse(timeAttribute.Value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out eventTime))
            {
                throw new XmlException($"Failed to parse {timeAttribute.Value} as DateTime");
            }

            return eventTime;
        }

        private static Dictionary<string, string> GetDictionary(IEnumerable<XElement> elements)
        {
            var items = elements.Descendants(MetadataConstants.SimpleItem);

            var dictionary = new Dictionary<string, string>();
            foreach (var item in items)
            {
                // Attributes are matched by local name only, so a namespaced Name or Value
                // attribute is also accepted.
                var name = item.Attributes().FirstOrDefault(a => a.Name.LocalName.Equals(MetadataConstants.Name));
                var value = item.Attributes().FirstOrDefault(a => a.Name.LocalName.Equals(MetadataConstants.Value));

                if (name == null)
                {
                    throw new XmlException($"No attribute found with name {MetadataConstants.Name}");
                }

                if (value == null)
                {
                    throw new XmlException($"No attribute found with name {MetadataConstants.Value}");
                }

                // A repeated name keeps the last value found.
                dictionary[name.Value] = value.Value;
            }
            return dictionary;
        }
    }
}
