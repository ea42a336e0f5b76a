/*
 * Declares handling of a single metadata event.
 */
namespace CameraCompanion.Metadata.Private
{
    internal interface IMetaDataEventProcessor
    {
        void ProcessEvent(MetadataEvent metadataEvent);
    }
}
