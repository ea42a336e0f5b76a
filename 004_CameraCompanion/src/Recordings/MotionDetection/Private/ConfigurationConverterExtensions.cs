/*
 * Converts a VMD 2 configuration into a VMD 3 configuration. The include area is copied as is. A
 * non-empty exclude area becomes the single VMD 3 exclude area. Every other VMD 3 setting is taken
 * from a fixed default configuration.
 */
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using CameraCompanion.Recordings.MotionDetection.Vmd2;
using CameraCompanion.Recordings.MotionDetection.Vmd3;

namespace CameraCompanion.Recordings.MotionDetection.Private
{
    internal static class ConfigurationConverterExtensions
    {
        private static readonly IEnumerable<PointF> DefaultDetectionArea = new List<PointF> { new PointF(0.97f, 0.97f), new PointF(0.97f, -0.97f), new PointF(-0.97f, -0.97f), new PointF(-0.97f, 0.97f) };

        private static readonly Vmd3Configuration DefaultVmd3Configuration = new Vmd3Configuration(DefaultDetectionArea, Enumerable.Empty<IEnumerable<PointF>>(), 1, -10, -10, -15, false);

        public static Vmd3Configuration ToVmd3Configuration(this Vmd2Configuration vmd2Configuration)
        {
            // An empty VMD 2 exclude area maps to the default's empty collection, not to a list
            // holding one empty polygon.
            IEnumerable<IEnumerable<PointF>> exludeCollection = (!vmd2Configuration.ExcludeArea.Any()) ? DefaultVmd3Configuration.ExcludeAreas : new List<IEnumerable<PointF>> { vmd2Configuration.ExcludeArea };
            return new Vmd3Configuration(vmd2Configuration.IncludeArea, exludeCollection, DefaultVmd3Configuration.ObjectDuration, DefaultVmd3Configuration.ObjectWidth, DefaultVmd3Configuration.ObjectHeight, DefaultVmd3Configuration.TraveledDistance, DefaultVmd3Configuration.VisualConfirmation);
        }
    }
}
