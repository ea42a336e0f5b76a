/*
 * Holds one parsed metadata event for a device: topic, event time, property operation and three
 * name-to-value maps taken from the Source, Key and Data sections. The maps are read only through
 * TryParse methods that treat an empty value as absent.
 */
namespace CameraCompanion.Metadata.Private
{
    using System;
    using System.Collections.Generic;
    using Axis.Core.Contracts;

    internal class MetadataEvent
    {
        private readonly Dictionary<string, string> source;
        private readonly Dictionary<string, string> key;
        private readonly Dictionary<string, string> data;

        /// <summary>
        /// Topic and serial number must be non-blank, but the property operation only non-null, so
        /// an empty string passes; the parser supplies string.Empty when the attribute is missing.
        /// The three dictionaries are stored by reference, not copied.
        /// </summary>
        internal MetadataEvent(string serialNumber, string topic, DateTime deviceEventTime, string propertyOperation, Dictionary<string, string> source, Dictionary<string, string> key, Dictionary<string, string> data)
        {
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber);
            Parameter.RequiresNotNullOrWhiteSpace(topic);
            Parameter.RequiresNotNull(propertyOperation);
            Parameter.RequiresNotNull(source);
            Parameter.RequiresNotNull(key);
            Parameter.RequiresNotNull(data);

            this.SerialNumber = serialNumber;
            this.Topic = topic;
            this.CameraEventTime = deviceEventTime;
            this.PropertyOperation = propertyOperation;
            this.source = source;
            this.key = key;
            this.data = data;
        }

        public string SerialNumber { get; }

        public string Topic { get; }

        public DateTime CameraEventTime { get; }

        public string PropertyOperation { get; }

        /// <summary>
        /// Returns false both for a missing name and for an empty value; in the empty case value is
        /// still set to the empty string.
        /// </summary>
        public bool TryParseDataValue(string dataKey, out string value)
        {
            return this.data.TryGetValue(dataKey, out value) && !string.IsNullOrEmpty(value);
        }

        public bool TryParseSourceValue(string sourceKey, out string value)
        {
            return this.source.TryGetValue(sourceKey, out value) && !string.IsNullOrEmpty(value);
        }

        public bool TryParseKeyValue(string keykey, out string value)
        {
            return this.key.TryGetValue(keykey, out value) && !string.IsNullOrEmpty(value);
        }
    }
}
