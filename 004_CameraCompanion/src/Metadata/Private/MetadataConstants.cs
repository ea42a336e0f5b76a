/*
 * Holds the XML names the metadata parser looks up, with Topic qualified by the WS-Notification
 * namespace and the other element names by the ONVIF schema namespace.
 */
namespace CameraCompanion.Metadata.Private
{
    using System.Xml.Linq;

    internal static class MetadataConstants
    {
        private const string TtNamespacePrefix = "http://www.onvif.org/ver10/schema";
        private const string WsntNamespacePrefix = "http://docs.oasis-open.org/wsn/b-2";

        public static readonly XName WebServiceEventTopicName = XName.Get("Topic", WsntNamespacePrefix);
        public static readonly XName TopicMessageName = XName.Get("Message", TtNamespacePrefix);
        public static readonly XName TopicSourceName = XName.Get("Source", TtNamespacePrefix);
        public static readonly XName TopicKeyName = XName.Get("Key", TtNamespacePrefix);
        public static readonly XName TopicDataName = XName.Get("Data", TtNamespacePrefix);

        public static readonly XName SimpleItem = XName.Get("SimpleItem", TtNamespacePrefix);

        /// <summary>
        /// These plain strings carry no namespace: UtcTime and PropertyOperation are used as
        /// unqualified attribute names, while Name and Value are matched only against an
        /// attribute's local name, whatever its namespace.
        /// </summary>
        public const string UtcTimeName = "UtcTime";
        public const string PropertyOperation = "PropertyOperation";
        public const string Name = "Name";
        public const string Value = "Value";
    }
}
