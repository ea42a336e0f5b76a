/*
 * Parses a metadata document for a device serial into a read-only list of events.
 */
using System.Collections.Generic;

namespace CameraCompanion.Metadata.Private
{
    internal interface IMetadataEventParser
    {
        IReadOnlyList<MetadataEvent> ParseDocument(string documentToParse, string serialNumber);
    }
}
