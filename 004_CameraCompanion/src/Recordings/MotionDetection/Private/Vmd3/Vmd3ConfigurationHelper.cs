/*
 * Turns area polygons, passed in as VMD2 areas, into VMD3 configurations. All other settings come
 * from one fixed default configuration.
 */
namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd3
{
    using MotionDetection.Vmd3;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;

    internal class Vmd3ConfigurationHelper : VmdConfigurationHelperBase
    {
        /// <summary>
        /// The default object duration is 1, width and height are -10, traveled distance is -15 and
        /// visual confirmation is off. It uses the base class's default detection area and no
        /// exclude areas.
        /// </summary>
        private static readonly Vmd3Configuration DefaultVmd3Configuration = new Vmd3Configuration(
            DefaultDetectionAreaFloat,
            Enumerable.Empty<IEnumerable<PointF>>(),
            1,
            -10,
            -10,
            -15,
            false);

        /// <summary>
        /// The single-area overload passes on the default's empty exclude list.
        /// </summary>
        public static Vmd3Configuration BuildVmd3Configuration(IEnumerable<PointF> vmd2IncludeArea)
        {
            return BuildVmd3Configuration(vmd2IncludeArea, DefaultVmd3Configuration.ExcludeAreas);
        }

        /// <summary>
        /// Only the two area arguments come from the caller; every other value is copied from the
        /// default.
        /// </summary>
        public static Vmd3Configuration BuildVmd3Configuration(IEnumerable<PointF> vmd2IncludeArea, IEnumerable<IEnumerable<PointF>> vmd2ExcludeArea)
        {
            return new Vmd3Configuration(
                vmd2IncludeArea,
                vmd2ExcludeArea,
                DefaultVmd3Configuration.ObjectDuration,
                DefaultVmd3Configuration.ObjectWidth,
                DefaultVmd3Configuration.ObjectHeight,
                DefaultVmd3Configuration.TraveledDistance,
                DefaultVmd3Configuration.VisualConfirmation);
        }
    }
}
