/*
 * Immutable base for motion detection settings. It holds a detection area, exclude areas,
 * short-lived and small object filter values with their enable flags, and a video source index.
 * The constructor stores every value without validation, so null areas or negative sizes pass
 * through unchanged.
 */
namespace CameraCompanion.Recordings.MotionDetection.Private
{
    using System.Collections.Generic;
    using System.Windows;

    internal abstract class Vmd4CompatibleConfiguration : IVmdConfiguration
    {
        protected Vmd4CompatibleConfiguration(IEnumerable<Point> detectionArea, IEnumerable<IEnumerable<Point>> excludeAreas, int shortLivedObjectsTime, int smallObjectsHeight, int smallObjectsWidth, bool shortLivedObjectsFilterEnabled, bool smallObjectsFilterEnabled, int videoSourceIndex = 0)
        {
            ShortLivedObjectsTime = shortLivedObjectsTime;
            SmallObjectsHeight = smallObjectsHeight;
            SmallObjectsWidth = smallObjectsWidth;
            ShortLivedObjectsFilterEnabled = shortLivedObjectsFilterEnabled;
            SmallObjectsFilterEnabled = smallObjectsFilterEnabled;
            VideoSourceIndex = videoSourceIndex;

            DetectionArea = detectionArea;
            ExcludeAreas = excludeAreas;
        }

        public int ShortLivedObjectsTime { get; }
        public int SmallObjectsHeight { get; }
        public int SmallObjectsWidth { get; }
        public bool ShortLivedObjectsFilterEnabled { get; }
        public bool SmallObjectsFilterEnabled { get; }
        public int VideoSourceIndex { get; }

        public IEnumerable<Point> DetectionArea { get; }
        /// <summary>
        /// Each exclude area is its own point sequence; both area properties keep the passed
        /// enumerables, so lazy queries are re-evaluated whenever they are read.
        /// </summary>
        public IEnumerable<IEnumerable<Point>> ExcludeAreas { get; }
    }
}
