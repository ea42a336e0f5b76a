/*
 * Abstract base holding the detection area, the exclude areas and the short-lived and small-object
 * filter settings shared by configurations built on it, such as Vmd4Configuration. Values are set
 * once in the constructor and exposed read-only. No argument is checked, so null or empty
 * sequences and any integer values are stored as passed. The video source index defaults to 0.
 */
using System.Collections.Generic;
using System.Windows;

namespace CameraCompanion.Recordings.MotionDetection
{
    public abstract class Vmd4CompatibleConfiguration : IVmdConfiguration
    {
        protected Vmd4CompatibleConfiguration(IEnumerable<Point> detectionArea,
            IEnumerable<IEnumerable<Point>> excludeAreas,
            int shortLivedObjectsTime,
            int smallObjectsHeight,
            int smallObjectsWidth,
            bool shortLivedObjectsFilterEnabled,
            bool smallObjectsFilterEnabled,
            int videoSourceIndex = 0)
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
        public IEnumerable<IEnumerable<Point>> ExcludeAreas { get; }
    }
}
