/*
 * Derives a key-frame interval as ten times the frame rate, capped at 150.
 */
namespace CameraCompanion.Media.StreamProfiles
{
    public static class VideoKeyFrameIntervalCalculator
    {
        private const int MaxValue = 150;
        public static int? GetVideoKeyFrameInterval(int frameRate)
        {
            // A frame rate of zero or less gets the cap; 10 fps gives 100, and 30 fps gives 150.
            if (frameRate < 1)
            {
                return MaxValue;
            }

            var r = frameRate * 10;
            return r > MaxValue ? MaxValue : r;
        }
    }
}
