/*
 * Holds the names used to read camera metadata XML. Topic is in the WS-Notification namespace,
 * while Message, Source, Key, Data and SimpleItem are in the ONVIF schema namespace. UtcTime, Name
 * and Value are attribute local names, matched without a namespace.
 */
using System.Xml.Linq;

namespace CameraCompanion.Media.Metadata.Private
{
    internal static class MetadataConstants
    {
        public const string UtcTimeName = "UtcTime";
        public const string Name = "Name";
        public const string Value = "Value";

        private const string TtNamespacePrefix = "http://www.onvif.org/ver10/schema";
        private const string WsntNamespacePrefix = "http://docs.oasis-open.org/wsn/b-2";

        public static readonly XName WebServiceEventTopicName = XName.Get("Topic", WsntNamespacePrefix);
        public static readonly XName TopicMessageName = XName.Get("Message", TtNamespacePrefix);
        public static readonly XName TopicSourceName = XName.Get("Source", TtNamespacePrefix);
        public static readonly XName TopicKeyName = XName.Get("Key", TtNamespacePrefix);
        public static readonly XName TopicDataName = XName.Get("Data", TtNamespacePrefix);
        public static readonly XName SimpleItem = XName.Get("SimpleItem", TtNamespacePrefix);
    }
}
