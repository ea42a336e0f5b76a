/*
 * A pass-through filter that counts video frames on their way to the next filter. Once a second it
 * compares that count with the requested frame rate and logs a debug line when fewer frames
 * arrived. Counting runs on the writer's thread and the check runs on a timer thread, so the
 * counter is shared only through Interlocked. Start must run before Stop, because Stop disposes
 * the timer that Start creates.
 */
using System.Globalization;
using System.Threading;
using Axis.Core.Logging;
using Axis.MediaStreaming;

namespace CameraCompanion.Media.Streaming.Private
{
    internal class FrameRateMonitor : IWriteFilter<MediaFrame>
    {
        private const int FrameCheckIntervalSeconds = 1;

        private readonly IWriteFilter<MediaFrame> output;
        private readonly string serialNumber;
        private readonly uint videoSourceIndex;
        private readonly int expectedNumberOfFrames;

        private int frameCount;
        private Timer frameTimer;

        public FrameRateMonitor(IWriteFilter<MediaFrame> output, string serialNumber, uint videoSourceIndex, int requestedFramesPerSecond)
        {
            this.output = output;
            this.serialNumber = serialNumber;
            this.videoSourceIndex = videoSourceIndex;
            expectedNumberOfFrames = requestedFramesPerSecond;
        }

        public void Write(MediaFrame mediaFrame)
        {
            if (mediaFrame.MajorFormat == MajorFormat.Video)
            {
                // Only video frames are counted; audio and other frames pass through without
                // changing the tally.
                Interlocked.Increment(ref frameCount);
            }

            output.Write(mediaFrame);
        }

        public void Start()
        {
            output.Start();
            frameTimer = new Timer(LogDroppedFrames, null, FrameCheckIntervalSeconds * 1000, FrameCheckIntervalSeconds * 1000);
        }

        public FilterInfo GetFilterInfo()
        {
            return new FilterInfo("FrameRateMonitor", 1);
        }

        public void Stop()
        {
            frameTimer.Dispose();
            output.Stop();
        }

        private void LogDroppedFrames(object state)
        {
            // Reading and zeroing in one atomic step means frames written during the check count
            // toward the next interval. Example: requesting 25 fps and receiving 22 logs 3 dropped
            // frames; receiving 30 logs nothing.
            int frameCount = Interlocked.Exchange(ref this.frameCount, 0);
            int numberOfDroppedFrames = expectedNumberOfFrames - frameCount;
            if (numberOfDroppedFrames > 0)
            {
                Log.Debug(string.Format(CultureInfo.InvariantCulture,
                    "{0}:{1} FrameCounter: Dropped {2} frames over the last {3} seconds.", serialNumber, videoSourceIndex,
                    numberOfDroppedFrames, FrameCheckIntervalSeconds));
            }
        }
    }
}
