/*
 * Holds the frame rate limit for thumbnail playback as a read-only double setting fixed at 30.0.
 */
using CameraCompanion.Media.Streaming;
using Common.Settings;

namespace CameraCompanion.Settings
{
    internal class FrameRateLimitThumbnailPlayback : ApplicationReadOnlySetting<double>, IFrameRateLimitThumbnailPlayback
    {
        public FrameRateLimitThumbnailPlayback()
            : base(30.0)
        {
        }
    }
}
