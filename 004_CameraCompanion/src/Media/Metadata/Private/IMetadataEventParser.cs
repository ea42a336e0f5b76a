/*
 * Declares parsing of a metadata document from a device, given its serial number, into a read-only
 * list of events.
 */
using System.Collections.Generic;

namespace CameraCompanion.Media.Metadata.Private
{
    internal interface IMetadataEventParser
    {
        IReadOnlyList<MetadataEvent> ParseDocument(string documentToParse, string serialNumber);
    }
}
