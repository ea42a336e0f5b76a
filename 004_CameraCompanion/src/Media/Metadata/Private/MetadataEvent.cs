/*
 * Holds one parsed metadata event: the device serial number, the topic, the event time, and the
 * name-value items from the message's source, key and data sections, each set once in the
 * constructor.
 */
using System;
using System.Collections.Generic;
using Axis.Core.Contracts;

namespace CameraCompanion.Media.Metadata.Private
{
    internal class MetadataEvent
    {
        internal MetadataEvent(string serialNumber,
            string topic,
            DateTime deviceEventTime,
            Dictionary<string, string> source,
            Dictionary<string, string> key,
            Dictionary<string, string> data)
        {
            // Topic must contain non-whitespace text, and all three dictionaries must be non-null,
            // though they may be empty. The serial number is not checked.
            Parameter.RequiresNotNullOrWhiteSpace(topic, nameof(topic));
            Parameter.RequiresNotNull(source, nameof(source));
            Parameter.RequiresNotNull(key, nameof(key));
            Parameter.RequiresNotNull(data, nameof(data));

            SerialNumber = serialNumber;
            Topic = topic;
            CameraEventTime = deviceEventTime;
            Source = source;
            Key = key;
            Data = data;
        }

        public string SerialNumber { get; private set; }

        public string Topic { get; private set; }

        public DateTime CameraEventTime { get; private set; }

        public Dictionary<string, string> Source { get; private set; }

        public Dictionary<string, string> Key { get; private set; }

        public Dictionary<string, string> Data { get; private set; }
    }
}
