/*
 * Holds the frame rate limit for main playback as a read-only double setting.
 */
using CameraCompanion.Media.Streaming;
using Common.Settings;

namespace CameraCompanion.Settings
{
    internal class FrameRateLimitMainPlayback : ApplicationReadOnlySetting<double>, IFrameRateLimitMainPlayback
    {
        /// <summary>
        /// The divisor 8.0 makes this floating-point division, so the default is 125.0.
        /// </summary>
        public FrameRateLimitMainPlayback()
            : base(1000/8.0)
        {
        }
    }
}
