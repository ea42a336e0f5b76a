using Axis.MediaStreaming;

namespace CameraCompanion.Media.Streaming.Private
{
    /// <summary>
    /// A filter that discards all types of audio in the filter chain and passes along all other media.
    /// </summary>
    internal interface IAudioDiscarder : IWriteFilter<MediaFrame>
    {
        /// <summary>
        /// The output of the filter.
        /// </summary>
        new IWriteFilter<MediaFrame> Output { get; set; }
    }
}
