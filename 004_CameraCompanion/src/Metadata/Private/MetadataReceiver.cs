/*
 * Acts as the filter at the end of the metadata stream. Each metadata frame is decoded as ASCII
 * and parsed into an XDocument, then turned back into a string for the event parser. The resulting
 * event goes to every registered processor in turn. Start and Stop do nothing.
 */
namespace CameraCompanion.Metadata.Private
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Xml;
    using System.Xml.Linq;
    using Axis.Core.Logging;
    using Axis.MediaStreaming;

    internal class MetadataReceiver : IMetadataReceiver
    {
        private readonly string serial;
        private readonly IMetadataEventParser metadataEventParser;
        private readonly IEnumerable<IMetaDataEventProcessor> eventProcessors;

        public MetadataReceiver(string serial, IMetadataEventParser metadataEventParser, IEnumerable<IMetaDataEventProcessor> eventProcessors)
        {
            this.serial = serial;
            this.metadataEventParser = metadataEventParser;
            this.eventProcessors = eventProcessors;
        }

        public void Start()
        {
        }

        public FilterInfo GetFilterInfo()
        {
            return new FilterInfo("MetadataReceiver", 1);
        }

        public void Stop()
        {
        }

        public void Write(MediaFrame mediaFrame)
        {
            // Frames of any other major format are skipped silently.
            if (mediaFrame.MajorFormat != MajorFormat.Metadata)
            {
                return;
            }

            XDocument xDocument;
            try
            {
                // ASCII decoding turns every byte above 127 into a question mark, so non-ASCII
                // text in the payload does not survive.
                xDocument = XDocument.Parse(Encoding.ASCII.GetString(mediaFrame.GetData()));
            }
            catch (XmlException e)
            {
                Log.Warn($"Failed to parse media frame xml data. {e.Message}");
                return;
            }

            // The parser takes a string, so the parsed document is serialized back. A document
            // that parses but lacks required parts yields an empty list and ends here.
            var metadataEvents = this.metadataEventParser.ParseDocument(xDocument.ToString(), this.serial);

            if (!metadataEvents.Any())
            {
                return;
            }

            foreach (var processor in this.eventProcessors)
            {
                // Only the first event is delivered, which is all the parser produces. A processor
                // that throws keeps the ones after it from seeing this frame.
                processor.ProcessEvent(metadataEvents[0]);
            }
        }
    }
}
