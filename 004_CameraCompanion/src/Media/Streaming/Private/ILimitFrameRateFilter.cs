/*
 * Declares a write filter for media frames whose downstream Output filter can be read and
 * reassigned.
 */
using Axis.MediaStreaming;

namespace CameraCompanion.Media.Streaming.Private
{
    internal interface ILimitFrameRateFilter : IWriteFilter<MediaFrame>
    {
        IWriteFilter<MediaFrame> Output { get; set; }
    }
}
