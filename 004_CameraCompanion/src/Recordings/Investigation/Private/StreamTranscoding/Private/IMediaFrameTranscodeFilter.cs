using Axis.MediaStreaming;

namespace CameraCompanion.Recordings.Investigation.Private.StreamTranscoding.Private
{
    /// <summary>
    /// Filter that transcodes frames and passes them on to Output.
    /// </summary>
    internal interface IMediaFrameTranscodeFilter : IWriteFilter<MediaFrame>
    {
        /// <summary>
        /// The ouput filter to receive the transcoded frames
        /// </summary>
        IWriteFilter<MediaFrame> Output { get; set; }
    }
}
