/*
 * VMD4 motion detection settings: it adds a swaying-objects filter flag and distance to the
 * settings shared through Vmd4CompatibleConfiguration.
 */
namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd4
{
    using System.Collections.Generic;
    using System.Windows;

    internal class Vmd4Configuration : Vmd4CompatibleConfiguration
    {
        /// <summary>
        /// swayingObjectsDistance sits between the size and flag arguments here but is kept by this
        /// class rather than forwarded, so the base receives the remaining arguments in its own
        /// order; videoSourceIndex defaults to 0.
        /// </summary>
        public Vmd4Configuration(IEnumerable<Point> detectionArea, IEnumerable<IEnumerable<Point>> excludeAreas, int shortLivedObjectsTime, int smallObjectsHeight, int smallObjectsWidth, int swayingObjectsDistance, bool shortLivedObjectsFilterEnabled, bool smallObjectsFilterEnabled, bool swayingObjectsFilterEnabled, int videoSourceIndex = 0)
            : base(
            detectionArea,
            excludeAreas,
            shortLivedObjectsTime,
            smallObjectsHeight,
            smallObjectsWidth,
            shortLivedObjectsFilterEnabled,
            smallObjectsFilterEnabled,
            videoSourceIndex)
        {
            SwayingObjectsDistance = swayingObjectsDistance;
            SwayingObjectsFilterEnabled = swayingObjectsFilterEnabled;
        }

        public bool SwayingObjectsFilterEnabled { get; }
        public int SwayingObjectsDistance { get; }
    }
}
