/*
 * Read-only bundle of motion detection settings: one detection point sequence, a collection of
 * exclude point sequences, object duration, width and height values, a traveled distance and a
 * visual confirmation flag. Only the two area arguments are checked for null. The integers are
 * stored without range checks, and the sequences are kept as passed.
 */
using System.Collections.Generic;
using System.Drawing;
using Axis.Core.Contracts;

namespace CameraCompanion.Recordings.MotionDetection.Vmd3
{
    public class Vmd3Configuration : IVmdConfiguration
    {
        public Vmd3Configuration(IEnumerable<PointF> detectionArea, IEnumerable<IEnumerable<PointF>> excludeAreas, int objectDuration, int objectWidth, int objectHeight, int traveledDistance, bool visualConfirmation)
        {
            Parameter.RequiresNotNull(detectionArea, nameof(detectionArea));
            Parameter.RequiresNotNull(excludeAreas, nameof(excludeAreas));

            DetectionArea = detectionArea;
            ExcludeAreas = excludeAreas;
            ObjectDuration = objectDuration;
            ObjectWidth = objectWidth;
            ObjectHeight = objectHeight;
            TraveledDistance = traveledDistance;
            VisualConfirmation = visualConfirmation;
        }

        public IEnumerable<PointF> DetectionArea { get; }
        public IEnumerable<IEnumerable<PointF>> ExcludeAreas { get; }
        public int ObjectDuration { get; }
        public int ObjectWidth { get; }
        public int ObjectHeight { get; }
        public int TraveledDistance { get; }
        public bool VisualConfirmation { get; }
    }
}
