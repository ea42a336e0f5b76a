using Axis.MediaStreaming;

namespace CameraCompanion.Metadata.Private
{
    /// <summary>
    /// End of a device's metadata stream: turns metadata frames into events for the processors.
    /// </summary>
    internal interface IMetadataReceiver : IWriteFilter<MediaFrame>
    {
    }
}
