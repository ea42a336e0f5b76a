/*
 * Extends the shared configuration with a swaying-objects filter made of an on/off flag and a
 * distance. All other values go to the base constructor, and the video source index defaults to 0
 * when omitted.
 */
using System.Collections.Generic;
using System.Windows;

namespace CameraCompanion.Recordings.MotionDetection.Vmd4
{
    public class Vmd4Configuration : Vmd4CompatibleConfiguration
    {
        /// <summary>
        /// The swaying distance and flag are the only arguments kept here. Every other argument is
        /// forwarded in the base's own parameter order, with the distance left out.
        /// </summary>
        public Vmd4Configuration(
            IEnumerable<Point> detectionArea,
            IEnumerable<IEnumerable<Point>> excludeAreas,
            int shortLivedObjectsTime,
            int smallObjectsHeight,
            int smallObjectsWidth,
            int swayingObjectsDistance,
            bool shortLivedObjectsFilterEnabled,
            bool smallObjectsFilterEnabled,
            bool swayingObjectsFilterEnabled,
            int videoSourceIndex = 0) 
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
