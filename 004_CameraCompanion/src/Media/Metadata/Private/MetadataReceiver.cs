/*
 * Receives media frames for one camera, keeps only metadata frames, and passes their XML to the
 * parser and then the resulting event to every registered processor. Start and Stop do nothing, so
 * frames are handled whenever Write is called.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Axis.Core.Globalization;
using Axis.Core.Logging;
using Axis.MediaStreaming;

namespace CameraCompanion.Media.Metadata.Private
{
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

        public void Stop()
        {
        }

        public void Write(MediaFrame mediaFrame)
        {
            if (mediaFrame.MajorFormat != MajorFormat.Metadata)
            {
                return;
            }

            XDocument xDoc;
            try
            {
                // Frame bytes are decoded as ASCII; a frame that is not well-formed XML is logged
                // and dropped.
                xDoc = XDocument.Parse(Encoding.ASCII.GetString(mediaFrame.GetData()));
            }
            catch (XmlException e)
            {
                Log.Warn($"Failed to parse media frame xml data. {e.Message}");
                return;
            }

            // The parsed document is serialized back to text for the parser, which parses it
            // again.
            IReadOnlyList<MetadataEvent> metadataEvents = metadataEventParser.ParseDocument(xDoc.ToString(), serial);
            if (!metadataEvents.Any())
            {
                return;
            }

            foreach (IMetaDataEventProcessor eventProcessor in eventProcessors)
            {
                // Only the first event is dispatched. Processors run in enumeration order, and an
                // exception from one stops the rest.
                eventProcessor.ProcessEvent(metadataEvents[0]);
            }
        }
    }
}
