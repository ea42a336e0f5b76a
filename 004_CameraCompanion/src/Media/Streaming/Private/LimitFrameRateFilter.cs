using System;
using Axis.Core.Contracts;
using Axis.MediaStreaming;

namespace CameraCompanion.Media.Streaming.Private
{
    /// <summary>
    /// Drops video frames above the frame rate limit; all other frames pass.
    /// </summary>
    internal class LimitFrameRateFilter : ILimitFrameRateFilter
    {
        private readonly IMediaFrameRateLimiter mediaFrameRateLimiter;

        public LimitFrameRateFilter(IMediaFrameRateLimiter mediaFrameRateLimiter, double frameRateLimit)
        {
            Parameter.RequiresNotNull(mediaFrameRateLimiter);

            this.mediaFrameRateLimiter = mediaFrameRateLimiter;
            mediaFrameRateLimiter.Limit = frameRateLimit;
        }

        public IWriteFilter<MediaFrame> Output { get; set; }

        public void Start()
        {
            if (Output == null)
            {
                throw new InvalidOperationException("Missing output filter.");
            }

            mediaFrameRateLimiter.Reset();
            Output.Start();
        }

        public void Stop() => Output.Stop();

        public FilterInfo GetFilterInfo() => new FilterInfo(nameof(LimitFrameRateFilter), 1);

        public void Write(MediaFrame mediaFrame)
        {
            Parameter.RequiresNotNull(mediaFrame);

            if (mediaFrame.MajorFormat == MajorFormat.Video)
            {
                if (!mediaFrameRateLimiter.ShouldInclude(mediaFrame.StartTime, mediaFrame.IsSyncPoint))
                {
                    mediaFrameRateLimiter.Exclude(mediaFrame.StartTime, mediaFrame.IsSyncPoint);
                    return;
                }

                mediaFrameRateLimiter.Include(mediaFrame.StartTime, mediaFrame.IsSyncPoint);
            }

            Output.Write(mediaFrame);
        }
    }
}
