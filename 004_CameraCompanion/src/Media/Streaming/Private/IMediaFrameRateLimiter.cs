/*
 * Declares a frame-rate limiter that judges frames by timestamp and sync-point flag, with a
 * settable Limit, a limited-state flag and Reset.
 */
using System;

namespace CameraCompanion.Media.Streaming.Private
{
    internal interface IMediaFrameRateLimiter
    {
        double Limit { get; set; }

        bool IsFrameRateLimited { get; }
        
        void Include(DateTime timestamp, bool isSyncPoint);

        void Exclude(DateTime timestamp, bool isSyncPoint);

        bool ShouldInclude(DateTime timestamp, bool isSyncPoint);

        void Reset();
    }
}
