/*
 * Declares a handler that processes one parsed metadata event.
 */
namespace CameraCompanion.Media.Metadata.Private
{
    internal interface IMetaDataEventProcessor
    {
        void ProcessEvent(MetadataEvent metadataEvent);
    }
}
