/*
 * Classifies a Windows geo id by mains frequency, using two hard-coded id sets. GetFrequency
 * checks the 60 Hz set first, then the mixed set. Any id in neither set, including unrecognised or
 * negative ids, is treated as 50 Hz.
 */
using System.Collections.Generic;
using System.Linq;

namespace CameraCompanion.SetupWizard.InstallCameras.Private.CaptureFrequency.Private
{
    class PowerLineFrequency : IPowerLineFrequency
    {
        public RegionFrequency GetFrequency(int geoId)
        {
            // As written, no id is in both sets, so swapping the two checks would not change any
            // result.
            if (RegionsWith60Hz.ContainsRegion(geoId))
                return RegionFrequency.AC60Hz;

            return RegionsWith50And60Hz.ContainsRegion(geoId)
                ? RegionFrequency.AC50And60Hz
                : RegionFrequency.AC50Hz;
        }
    }

    static class RegionsWith50And60Hz
    {
        public static bool ContainsRegion(int geoId) => Regions.Contains(geoId);

        /// <summary>
        /// The field is typed as IEnumerable, so Contains binds to the LINQ extension. Because the
        /// object is an ICollection&lt;int&gt;, that extension still uses the set's hash lookup.
        /// </summary>
        static readonly IEnumerable<int> Regions = new HashSet<int>
        {
            122,
            333,
            318
        };
    }

    static class RegionsWith60Hz
    {
        public static bool ContainsRegion(int geoId) => Regions.Contains(geoId);

        /// <summary>
        /// Any id missing from this set, and from the mixed set, falls back to 50 Hz.
        /// </summary>
        static readonly IEnumerable<int> Regions = new HashSet<int>
        {
            10,
            300,
            2,
            302,
            22,
            24,
            20,
            32,
            39,
            307,
            51,
            54,
            56,
            65,
            66,
            72,
            322,
            99,
            101,
            103,
            106,
            166,
            80,
            332,
            182,
            131,
            192,
            187,
            201,
            202,
            205,
            134,
            207,
            181,
            237,
            225,
            244,
            249,
            252,
            351
        };
    }
}
