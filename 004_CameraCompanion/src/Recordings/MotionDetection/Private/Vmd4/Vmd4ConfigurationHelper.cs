/*
 * Builds VMD4 configurations and converts them into VAPIX VMD4 profile data, with defaults for new
 * or upgraded configurations. A VMD3 configuration is upgraded by keeping its areas and taking
 * every filter value from the defaults. Building a profile turns the include area into a single
 * includeArea trigger. The three object filters plus any exclude polygons become the profile's
 * filter list.
 */
namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd4
{
    using Axis.Core.Logging;
    using Axis.Vapix.Vmd;
    using MotionDetection.Vmd3;
    using MotionDetection.Vmd4;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Windows;
    using static System.FormattableString;
    using Point = System.Windows.Point;
    using Vmd3Configuration = MotionDetection.Vmd3.Vmd3Configuration;
    using Vmd4Configuration = MotionDetection.Vmd4.Vmd4Configuration;

    internal class Vmd4ConfigurationHelper : VmdConfigurationHelperBase
    {
        /// <summary>
        /// Defaults: the base class's detection area, no exclude areas, and the values 2, 5, 10 and
        /// 5 in the constructor's parameter order. With all three filters enabled and source index
        /// 0, these are short-lived time, small-object height and width, and swaying distance.
        /// </summary>
        public static readonly Vmd4Configuration DefaultVmd4Configuration = new Vmd4Configuration(
            DefaultDetectionArea,
            Enumerable.Empty<IEnumerable<Point>>(),
            2,
            5,
            10,
            5,
            true,
            true,
            true,
            0);

        /// <summary>
        /// The VMD3 float points become double points. The conversion uses deferred Select, so the
        /// points are only converted when the result is enumerated.
        /// </summary>
        public static Vmd4Configuration BuildVmd4Configuration(Vmd3Configuration vmd3Configuration, int videoSourceIndex)
        {
            return new Vmd4Configuration(
                ConvertToPoints(vmd3Configuration.DetectionArea),
                ConvertToPoints(vmd3Configuration.ExcludeAreas),
                DefaultVmd4Configuration.ShortLivedObjectsTime,
                DefaultVmd4Configuration.SmallObjectsHeight,
                DefaultVmd4Configuration.SmallObjectsWidth,
                DefaultVmd4Configuration.SwayingObjectsDistance,
                DefaultVmd4Configuration.ShortLivedObjectsFilterEnabled,
                DefaultVmd4Configuration.SmallObjectsFilterEnabled,
                DefaultVmd4Configuration.SwayingObjectsFilterEnabled,
                videoSourceIndex);
        }

        public static Vmd4Profile BuildVmd4Profile(int videoSourceIndex, Vmd4Configuration vmd4Configuration)
        {
            // The template is formatted with the invariant culture, so index 1 gives "Profile 1".
            // The video channel is set to the same number as the source index.
            return new Vmd4Profile(
                profileTemplate: Invariant($"Profile {videoSourceIndex}"),
                videoSourceIndex: videoSourceIndex,
                videoChannel: videoSourceIndex,
                triggers: GetTriggers(vmd4Configuration),
                filters: GetFilters(vmd4Configuration));
        }

        public static Axis.Vapix.Vmd.Vmd4Configuration AddDefaultVmd4Configuration(int videoSourceIndex, Axis.Vapix.Vmd.Vmd4Configuration currentConfiguration)
        {
            // Merges the default configuration into the current VAPIX configuration for the given
            // source index.
            return VmdConfigurationConverterExtensions.ToVapixVmd4Configuration(DefaultVmd4Configuration, currentConfiguration, videoSourceIndex);
        }

        private static IList<Vmd4Trigger> GetTriggers(Vmd4Configuration configuration)
        {
            // An area of two or fewer points is no polygon, but it is only logged. A trigger is
            // still built, with null data when the area is null.
            if ((configuration.DetectionArea == null) || (configuration.DetectionArea.Count() <= 2))
            {
                Log.Warn("Vmd configuration does not have a valid include area.");
            }

            // Each point becomes an [X, Y] pair, so (0.5, -0.5) becomes [0.5, -0.5].
            var triggerData = configuration.DetectionArea?.Select(point => new List<double>
            {
                point.X,
                point.Y
            }).ToList();

            var trigger = new Vmd4Trigger(
                type: "includeArea",
                triggerData: triggerData);

            return new List<Vmd4Trigger> { trigger };
        }

        private static List<Vmd4Filter> GetFilters(Vmd4Configuration configuration)
        {
            // All three filters are always emitted. A disabled filter is still sent, with active
            // set to false.
            var shortLivedObjectsFilter = new Vmd4Filter(
                type: "timeShortLivedLimit",
                active: configuration.ShortLivedObjectsFilterEnabled,
                data: configuration.ShortLivedObjectsTime);

            var smallObjectsFilter = new Vmd4Filter(
                type: "sizePercentage",
                active: configuration.SmallObjectsFilterEnabled,
                data: new List<int> { configuration.SmallObjectsWidth, configuration.SmallObjectsHeight });

            var swayingObjectsFilter = new Vmd4Filter(
                type: "distanceSwayingObject",
                active: configuration.SwayingObjectsFilterEnabled,
                data: configuration.SwayingObjectsDistance);

            var vmd4Filters = new List<Vmd4Filter> { shortLivedObjectsFilter, smallObjectsFilter, swayingObjectsFilter };

            // Null exclude areas leave exactly the three object filters.
            if (configuration.ExcludeAreas != null)
            {
                var polygons = configuration.ExcludeAreas.Select(polygon => polygon.Select(point => new List<double>
                {
                    point.X,
                    point.Y
                }).ToList()).ToList();

                // Exclude polygons with fewer than three points are dropped with one warning.
                // Example: areas of 4 and 2 points give one excludeArea filter and a warning.
                // Valid ones are appended after the three object filters, each always active.
                var validPolygons = polygons.Where(p => p.Count >= 3).ToList();
                if (polygons.Except(validPolygons).Any())
                {
                    Log.Warn($"Invalid exclude polygon(s) in VMD configuration");
                }

                validPolygons.ForEach(p => vmd4Filters.Add(new Vmd4Filter("excludeArea", active: true, data: p)));
            }

            return vmd4Filters;
        }

        private static IEnumerable<IEnumerable<Point>> ConvertToPoints(IEnumerable<IEnumerable<PointF>> pointFs)
        {
            // The method group binds to the single-polygon overload, converting each area in turn.
            return pointFs.Select(ConvertToPoints);
        }

        private static IEnumerable<Point> ConvertToPoints(IEnumerable<PointF> pointFs)
        {
            return pointFs.Select(pointF => new Point(pointF.X, pointF.Y));
        }
    }
}
