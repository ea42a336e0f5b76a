/*
 * Converts the app's VmdLiteConfiguration into the VAPIX VMD Lite configuration written to the
 * camera. Each build gives one camera entry and one profile, both keyed by the video source index
 * plus one. The profile has a single boxed include-area trigger and a list of filters: the
 * short-lived-object filter, the small-object filter, then one boxed exclude-area filter per
 * exclude area. Areas whose point count is not two are logged; such exclude areas are dropped,
 * while the include area is passed on regardless.
 */
namespace CameraCompanion.Recordings.MotionDetection.Private.VmdLite
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Text;
    using System.Windows;
    using Axis.Core.Logging;
    using Vmd4CameraConfiguration = Axis.Vapix.Vmd.Vmd4CameraConfiguration;
    using Vmd4Filter = Axis.Vapix.Vmd.Vmd4Filter;
    using Vmd4Profile = Axis.Vapix.Vmd.Vmd4Profile;
    using Vmd4Trigger = Axis.Vapix.Vmd.Vmd4Trigger;

    internal class VmdLiteConfigurationHelper : VmdConfigurationHelperBase
    {
        /// <summary>
        /// There are no exclude areas by default; the include area comes from
        /// DefaultVmdLiteDetectionArea.
        /// </summary>
        [SuppressMessage("StyleCopPlus.StyleCopPlusRules", "SP1000:DoNotNestCalls", Justification = "LINQ code.")]
        public static readonly VmdLiteConfiguration DefaultVmdLiteConfiguration = new VmdLiteConfiguration(
            DefaultVmdLiteDetectionArea,
            Enumerable.Empty<IEnumerable<Point>>(),
            1,
            4,
            4,
            true,
            true,
            0);

        /// <summary>
        /// Both include and exclude areas are expected to hold exactly this many points.
        /// </summary>
        private const int MinimumNumberOfAreaPoints = 2;

        public static Axis.Vapix.Vmd.VmdLiteConfiguration BuildDefaultVapixVmdLiteConfiguration(uint videoSourceIndex)
        {
            return BuildVapixVmdLiteConfiguration(DefaultVmdLiteConfiguration, videoSourceIndex);
        }

        public static Axis.Vapix.Vmd.VmdLiteConfiguration BuildVapixVmdLiteConfiguration(
            VmdLiteConfiguration vmdLiteConfiguration,
            uint videoSourceIndex)
        {
            // The camera id is the zero-based source index plus one: source 0 becomes camera 1.
            var camera = (int)videoSourceIndex + 1;
            var vmdLiteProfiles = new List<Vmd4Profile> { BuildVmdLiteProfile(camera, vmdLiteConfiguration) };

            return new Axis.Vapix.Vmd.VmdLiteConfiguration(
                new List<Vmd4CameraConfiguration> { new Vmd4CameraConfiguration(true, camera, 0) },
                vmdLiteProfiles);
        }

        [SuppressMessage("StyleCopPlus.StyleCopPlusRules", "SP1000:DoNotNestCalls", Justification = "Nested calls not a problem here.")]
        private static Vmd4Profile BuildVmdLiteProfile(int videoSourceIndex, VmdLiteConfiguration vmd4Configuration)
        {
            // The argument is already the camera id, so for source 0 the name is "Profile 1" and
            // both numeric arguments are 1.
            var profileName = FormattableString.Invariant($"Profile {videoSourceIndex}");
            return new Vmd4Profile(profileName, videoSourceIndex, videoSourceIndex, GetTriggers(vmd4Configuration), GetFilters(vmd4Configuration));
        }

        [SuppressMessage("StyleCopPlus.StyleCopPlusRules", "SP1000:DoNotNestCalls", Justification = "Nested calls not a problem here.")]
        private static IList<Vmd4Trigger> GetTriggers(VmdLiteConfiguration configuration)
        {
            // A wrong point count is only logged, with the points listed; the trigger is still
            // built from them.
            if (configuration.DetectionArea.Count() != MinimumNumberOfAreaPoints)
            {
                var builder = new StringBuilder();
                foreach (var point in configuration.DetectionArea)
                {
                    builder.Append(point);
                }

                Log.Warn($"VMD Lite configuration does not have a valid include area: {builder}");
            }

            // Each point becomes a two-element list [X, Y].
            var includeArea = configuration.DetectionArea?.Select(point => new List<double> { point.X, point.Y }).ToList<List<double>>();
            return new List<Vmd4Trigger> { new Vmd4Trigger("boxedIncludeArea", includeArea) };
        }

        private static List<Vmd4Filter> GetFilters(VmdLiteConfiguration configuration)
        {
             var shortLivedObjectsFilter = new Vmd4Filter(
                 "timeShortLivedLimit",
                 configuration.ShortLivedObjectsFilterEnabled,
                 configuration.ShortLivedObjectsTime);

            var smallObjectsFilter = new Vmd4Filter(
                "sizePercentage",
                configuration.SmallObjectsFilterEnabled,
                new List<int> { configuration.SmallObjectsWidth, configuration.SmallObjectsHeight });

            var vmdLiteFilters = new List<Vmd4Filter> { shortLivedObjectsFilter, smallObjectsFilter };

            if (configuration.ExcludeAreas != null)
            {
                var excludeAreas = configuration.ExcludeAreas.Select(
                        coordinates => coordinates.Select(point => new List<double> { point.X, point.Y }).ToList()).ToList();

                // Example: with exclude areas of 2, 3 and 2 points, one warning is logged and only
                // the two-point areas become filters.
                var matchingExcludeAreas = excludeAreas.Where(p => p.Count == MinimumNumberOfAreaPoints).ToList();
                if (excludeAreas.Except(matchingExcludeAreas).Any())
                {
                    Log.Warn($"Invalid exclude coordinate(s) in VMD Lite configuration");
                }

                // Each valid area becomes its own enabled filter, placed after the two object
                // filters.
                matchingExcludeAreas.ForEach(p => vmdLiteFilters.Add(new Vmd4Filter("boxedExcludeArea", true, p)));
            }

            return vmdLiteFilters;
        }
    }
}
