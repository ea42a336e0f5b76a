using System;

namespace CameraCompanion.Media.Streaming.Private
{
    /// <summary>
    /// Limit is in frames per second; zero, less or infinity means no limit. A frame passes when at
    /// least one frame interval has gone by since the last frame passed, less a tolerance given as
    /// a share of the interval; sync points get the larger tolerance, so they are kept before the
    /// frames between them.
    /// </summary>
    internal class MediaFrameRateLimiter : IMediaFrameRateLimiter
    {
        private readonly double tolerance;
        private readonly double syncPointTolerance;
        private DateTime? lastIncluded;

        public MediaFrameRateLimiter(double tolerance, double syncPointTolerance)
        {
            this.tolerance = tolerance;
            this.syncPointTolerance = syncPointTolerance;
        }

        public double Limit { get; set; }

        public bool IsFrameRateLimited => Limit > 0 && !double.IsInfinity(Limit);

        public void Include(DateTime timestamp, bool isSyncPoint) => lastIncluded = timestamp;

        public void Exclude(DateTime timestamp, bool isSyncPoint)
        {
        }

        public bool ShouldInclude(DateTime timestamp, bool isSyncPoint)
        {
            if (!IsFrameRateLimited || lastIncluded == null || timestamp < lastIncluded.Value)
            {
                return true;
            }

            var interval = 1.0 / Limit;
            var share = isSyncPoint ? syncPointTolerance : tolerance;
            return (timestamp - lastIncluded.Value).TotalSeconds >= interval * (1 - share);
        }

        public void Reset() => lastIncluded = null;
    }
}
