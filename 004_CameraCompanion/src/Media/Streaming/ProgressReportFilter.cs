/*
 * A pass-through filter that measures elapsed media time from frame timestamps and reports it to a
 * progress producer in increments. Audio, video and generic frames update the first and latest
 * timestamps; other frames are forwarded untouched. A report is made each time the media time
 * since the last reported position reaches the interval. Stop reports whatever remains, so the
 * increments add up to the span from the first to the last content frame. Output must be set once
 * before Start, and Start resets the timestamps so the filter can run again.
 */
using System;
using System.Globalization;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Core.Threading;
using Axis.MediaStreaming;

namespace CameraCompanion.Media.Streaming
{
    public class ProgressReportFilter : IWriteFilter<MediaFrame>, IBaseFilter
    {
        private readonly TimeSpan progressInterval;
        private readonly IProgressProducer<TimeSpan> progress;

        private IWriteFilter<MediaFrame> output;
        private DateTime? firstTimestamp;
        private DateTime? latestTimestamp;
        private TimeSpan latestProgressPosition;

        public ProgressReportFilter(TimeSpan progressInterval, IProgressProducer<TimeSpan> progress)
        {
            Parameter.RequiresNotNull(progress, nameof(progress));

            this.progressInterval = progressInterval;
            this.progress = progress;
        }

        public IWriteFilter<MediaFrame> Output
        {
            get { return output; }
            set
            {
                if (output != null)
                {
                    // Output is write-once: assigning it again after a non-null value is set
                    // throws, which keeps the filter chain fixed once wired.
                    throw new InvalidOperationException("Output filter already set.");
                }

                output = value;
            }
        }

        public void Start()
        {
            if (output == null)
            {
                throw new InvalidOperationException("Missing output filter.");
            }

            Log.Debug(nameof(Start));
            firstTimestamp = null;
            latestTimestamp = null;
            latestProgressPosition = TimeSpan.Zero;
            output.Start();
        }

        public FilterInfo GetFilterInfo()
        {
            return new FilterInfo(nameof(ProgressReportFilter), 1);
        }

        public void Stop()
        {
            if (latestTimestamp != null && firstTimestamp != null)
            {
                // Reports the unreported remainder. Example: first frame at 0 s, last at 25 s and
                // 20 s already reported gives 5 s.
                var mediaDuration = (latestTimestamp.Value - firstTimestamp.Value) - latestProgressPosition;

                progress.Report(mediaDuration);
            }

            Log.Debug(nameof(Stop));
            output.Stop();
        }

        public void Write(MediaFrame mediaItem)
        {
            Parameter.RequiresNotNull(mediaItem);

            if (!IsContentFrame(mediaItem))
            {
                output.Write(mediaItem);
                return;
            }

            ThrowIfDecreasingTimestamp(mediaItem);
            latestTimestamp = mediaItem.StartTime;
            if (firstTimestamp == null)
            {
                firstTimestamp = mediaItem.StartTime;
            }

            CheckProgress();
            output.Write(mediaItem);
        }

        private static bool IsContentFrame(MediaFrame mediaFrame)
        {
            return mediaFrame.MajorFormat == MajorFormat.Audio || mediaFrame.MajorFormat == MajorFormat.Video || mediaFrame.MajorFormat == MajorFormat.Generic;
        }

        private void ThrowIfDecreasingTimestamp(MediaFrame mediaFrame)
        {
            // Equal timestamps are accepted; only a frame earlier than the previous content frame
            // throws.
            if (latestTimestamp != null && mediaFrame.StartTime < latestTimestamp.Value)
            {
                throw new MediaException(string.Format(CultureInfo.InvariantCulture, "Frame timestamp ({0:HH:mm:ss.fffffff}) is less than or equal to previous frame timestamp: ({1:HH:mm:ss.fffffff})", mediaFrame.StartTime, latestTimestamp));
            }
        }

        private void CheckProgress()
        {
            var mediaDuration = latestTimestamp.Value - firstTimestamp.Value;

            // Example with a 10 s interval: after reporting up to 10 s, a frame at 18 s reports
            // nothing, and a frame at 23 s reports 13 s and moves the position to 23 s.
            if (mediaDuration < latestProgressPosition + progressInterval)
            {
                return;
            }

            var newPartialMediaDuration = mediaDuration - latestProgressPosition;
            latestProgressPosition = mediaDuration;
            progress.Report(newPartialMediaDuration);
        }
    }
}
