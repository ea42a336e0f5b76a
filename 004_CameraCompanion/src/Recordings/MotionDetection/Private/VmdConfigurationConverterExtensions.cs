/*
 * Converts motion detection profiles read from a camera into the application's VMD 4 and VMD Lite
 * configuration objects, and converts VMD 4 configurations back into a camera configuration.
 * Reading checks first that the required trigger and filters exist in the profile. If they do, the
 * include area, exclude areas and filter values are taken from the profile's dynamic JSON data. If
 * they don't, a warning is logged and a default configuration is returned. Writing builds one
 * profile per video source through the helper, paired with an enabled camera entry that uses the
 * same index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Axis.Core.Logging;
using Axis.Vapix.Vmd;
using Newtonsoft.Json.Linq;
using CameraCompanion.Recordings.MotionDetection.Private.Vmd4;
using CameraCompanion.Recordings.MotionDetection.Private.VmdLite;
using Vmd4Configuration = CameraCompanion.Recordings.MotionDetection.Vmd4.Vmd4Configuration;
using VmdLiteConfiguration = CameraCompanion.Recordings.MotionDetection.Private.VmdLite.VmdLiteConfiguration;

namespace CameraCompanion.Recordings.MotionDetection.Private
{
    internal static class VmdConfigurationConverterExtensions
    {
        #region VMD converter methods

        public static Vmd4Configuration ToVmd4Configuration(this Vmd4Profile profile)
        {
            // The verifier ensures each Single call below finds exactly one match. A duplicated
            // trigger or filter type already throws inside the verifier's SingleOrDefault instead
            // of falling back to the default.
            if (VerifyVmd4Profile(profile))
            {
                // Each vertex is read as a pair, with index 0 as x and index 1 as y.
                IList<System.Windows.Point> includedArea = profile.Triggers.Single(t => t.Type == "includeArea").Data.Select(point => new System.Windows.Point(point[0], point[1]))
                    .ToList();
                Vmd4Filter filterTimeShortLivedLimit = profile.Filters.Single(f => f.Type == "timeShortLivedLimit");
                Vmd4Filter filterSizePercentage = profile.Filters.Single(f => f.Type == "sizePercentage");
                Vmd4Filter filterDistanceSwayingObject = profile.Filters.Single(f => f.Type == "distanceSwayingObject");
                // Exclude areas are optional, so zero matches produce an empty list rather than a
                // failure.
                IList<Vmd4Filter> filterExcludeAreas = profile.Filters.Where(f => f.Type == "excludeArea").ToList();
                // The size filter holds a two-element array, and element 1 is passed before
                // element 0. For example, data [10, 50] passes 50 and then 10.
                int[] integerArray = GetIntegerArray(filterSizePercentage.Data);

                // The short-lived time and swaying distance fall back to the default
                // configuration's values when their cast fails. The three Active flags carry each
                // filter's on or off state.
                var configuration = new Vmd4Configuration(includedArea,
                    filterExcludeAreas.Select(f => (List<System.Windows.Point>)GetPolygon(f.Data)).ToList(),
                    GetInteger(filterTimeShortLivedLimit.Data,
                        Vmd4ConfigurationHelper.DefaultVmd4Configuration.ShortLivedObjectsTime), integerArray[1], integerArray[0],
                    GetInteger(filterDistanceSwayingObject.Data,
                        Vmd4ConfigurationHelper.DefaultVmd4Configuration.SwayingObjectsDistance), filterTimeShortLivedLimit.Active, filterSizePercentage.Active,
                    filterDistanceSwayingObject.Active);

                return configuration;
            }

            Log.Warn($"Invalid VMD 4 configuration. Using the default VMD 4 configuration instead");
            return Vmd4ConfigurationHelper.DefaultVmd4Configuration;
        }

        public static VmdLiteConfiguration ToVmdLiteConfiguration(this Vmd4Profile profile)
        {
            // Unlike the VMD 4 verifier, this one rejects a null profile, so a null profile yields
            // the Lite default here.
            if (VerifyVmdLiteProfile(profile))
            {
                IList<System.Windows.Point> includedArea = profile.Triggers.Single(t => t.Type == "boxedIncludeArea").Data.Select(point => new System.Windows.Point(point[0], point[1]))
                    .ToList();
                Vmd4Filter filterTimeShortLivedLimit = profile.Filters.Single(f => f.Type == "timeShortLivedLimit");
                Vmd4Filter filterSizePercentage = profile.Filters.Single(f => f.Type == "sizePercentage");
                IList<Vmd4Filter> filterExcludeAreas = profile.Filters.Where(f => f.Type == "boxedExcludeArea").ToList();
                int[] integerArray = GetIntegerArray(filterSizePercentage.Data);

                var configuration = new VmdLiteConfiguration(includedArea,
                    filterExcludeAreas.Select(f => (List<System.Windows.Point>)GetPolygon(f.Data)).ToList(), 
                    GetInteger(filterTimeShortLivedLimit.Data, Vmd4ConfigurationHelper.DefaultVmd4Configuration.ShortLivedObjectsTime), integerArray[1], integerArray[0], 
                    filterTimeShortLivedLimit.Active, filterSizePercentage.Active);

                return configuration;
            }

            Log.Warn($"Invalid VMD Lite configuration. Using the default VMD Lite configuration instead");
            return VmdLiteConfigurationHelper.DefaultVmdLiteConfiguration;
        }

        /// <summary>
        /// Video source indices are 1-based, so the first configuration becomes source 1, the
        /// second source 2, and so on. Each camera entry is created with true and 0 for its other
        /// arguments.
        /// </summary>
        public static Axis.Vapix.Vmd.Vmd4Configuration ToVapixVmd4Configuration(this IEnumerable<Vmd4Configuration> configurations)
        {
            List<Vmd4Profile> profiles = new List<Vmd4Profile>();
            List<Vmd4CameraConfiguration> cameras = new List<Vmd4CameraConfiguration>();

            // Count() and ElementAt re-enumerate the sequence on every pass.
            for (int index = 0; index < configurations.Count(); index++)
            {
                int videoSourceIndex = index + 1;
                profiles.Add(Vmd4ConfigurationHelper.BuildVmd4Profile(videoSourceIndex, configurations.ElementAt(index)));
                cameras.Add(new Vmd4CameraConfiguration(true, videoSourceIndex, 0));
            }

            Axis.Vapix.Vmd.Vmd4Configuration vmd4Configuration = new Axis.Vapix.Vmd.Vmd4Configuration(cameras, profiles);
            return vmd4Configuration;
        }

        /// <summary>
        /// Replaces the entry for one video source and keeps all the others. The camera whose Id
        /// and the profile whose Uid equal the index are removed, and freshly built ones are
        /// appended. As a result, that source moves to the end of both lists. For example, cameras
        /// 1, 2, 3 updated at index 2 become 1, 3, 2.
        /// </summary>
        public static Axis.Vapix.Vmd.Vmd4Configuration ToVapixVmd4Configuration(this Vmd4Configuration configuration, Axis.Vapix.Vmd.Vmd4Configuration currentConfiguration, int videoSourceIndex)
        {
            Vmd4Profile currentProfile = Vmd4ConfigurationHelper.BuildVmd4Profile(videoSourceIndex, configuration);

            Vmd4CameraConfiguration currentCamera = new Vmd4CameraConfiguration(true, videoSourceIndex, 0);

            var cameras = currentConfiguration.Cameras.Where(config => config.Id != videoSourceIndex).ToList();
            var profiles = currentConfiguration.Profiles.Where(p => p.Uid != videoSourceIndex).ToList();

            cameras.Add(currentCamera);
            profiles.Add(currentProfile);

            Axis.Vapix.Vmd.Vmd4Configuration vmd4Configuration = new Axis.Vapix.Vmd.Vmd4Configuration(cameras, profiles);
            return vmd4Configuration;
        }

        #endregion //VMD converter methods
        #region Private methods

        /// <summary>
        /// SingleOrDefault gives null for a missing entry, so the result is true only when the
        /// include area and all three filters are present.
        /// </summary>
        private static bool VerifyVmd4Profile(Vmd4Profile profile)
        {
            var includeArea = profile.Triggers.SingleOrDefault(t => t.Type == "includeArea");
            var timeShortLivedLimit = profile.Filters.SingleOrDefault(f => f.Type == "timeShortLivedLimit");
            var sizePercentage = profile.Filters.SingleOrDefault(f => f.Type == "sizePercentage");
            var distanceSwayingObject = profile.Filters.SingleOrDefault(f => f.Type == "distanceSwayingObject");

            return (includeArea != null && timeShortLivedLimit != null && sizePercentage != null && distanceSwayingObject != null);
        }

        private static bool VerifyVmdLiteProfile(Vmd4Profile profile)
        {
            if (profile == null) return false;

            var includeArea = profile.Triggers.SingleOrDefault(t => t.Type == "boxedIncludeArea");
            var timeShortLivedLimit = profile.Filters.SingleOrDefault(f => f.Type == "timeShortLivedLimit");
            var sizePercentage = profile.Filters.SingleOrDefault(f => f.Type == "sizePercentage");

            return (includeArea != null && timeShortLivedLimit != null && sizePercentage != null);
        }

        private static int GetInteger(dynamic dynamicObject, int fallbackValue)
        {
            try
            {
                // The explicit cast of the dynamic value runs at runtime. Only ArgumentException
                // is turned into the logged fallback, and any other exception type propagates to
                // the caller.
                return (int)dynamicObject;
            }
            catch (ArgumentException)
            {
                Log.Warn($"Incompatible number value {dynamicObject}. Using default value: {fallbackValue}.");
                return fallbackValue;
            }
        }

        private static int[] GetIntegerArray(dynamic dynamicObject)
        {
            // Assigning the dynamic data to a JArray converts it. When the data is null, the
            // method returns null instead of an array.
            JArray json = dynamicObject;
            return json?.ToObject<int[]>();
        }

        private static List<System.Windows.Point> GetPolygon(dynamic dynamicObject)
        {
            JArray json = dynamicObject;
            // Each vertex is read as a float array and widened to double for the Point. Elements
            // after the first two are ignored.
            return json.ToObject<List<JArray>>().Select(jarray => jarray.ToObject<float[]>()).Select(doubleArray => new System.Windows.Point(doubleArray[0], doubleArray[1])).ToList();
        }
        #endregion //Private methods
    }
}
