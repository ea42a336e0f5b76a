/*
 * Holds fixed tables of known max shutter and max gain values, each raw integer paired with a
 * display label. The tables serve two uses: listing the raw values that fall inside a setting's
 * reported minimum and maximum, and looking up the label for a raw value. The parser uses both to
 * turn an integer-range setting into a list of enum options.
 */
using System.Collections.Generic;
using System.Linq;
using CameraCompanion.Cameras.ImageSettings.Private.SettingTypes;
using Common.Extensions;

namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.Exposure
{
    internal static class KnownExposureValues
    {
        public static IReadOnlyList<int> GetMaxShutterValues(IntegerImageSetting maxShutterImageSetting)
        {
            return GetValuesWithinBound(KnownMaxShutterValues, maxShutterImageSetting);
        }

        public static IReadOnlyList<int> GetMaxGainValues(IntegerImageSetting maxGainImageSetting)
        {
            return GetValuesWithinBound(KnownMaxGainValues, maxGainImageSetting);
        }

        /// <summary>
        /// Returns null for a value missing from the table; for example, 10 gives null and 7 gives
        /// "3".
        /// </summary>
        public static string ToMaxGainNiceValue(int maxGain)
        {
            if (!KnownMaxGainValues.ContainsKey(maxGain))
            {
                return null;
            }

            return KnownMaxGainValues[maxGain];
        }

        public static string ToMaxShutterNiceValue(int maxShutter)
        {
            if (!KnownMaxShutterValues.ContainsKey(maxShutter))
            {
                return null;
            }

            return KnownMaxShutterValues[maxShutter];
        }

        private static IReadOnlyList<int> GetValuesWithinBound(IDictionary<int, string> knownValues, IntegerImageSetting integerImageSetting)
        {
            // The result follows the order in which the dictionary enumerates its keys; no sorting
            // happens here.
            return knownValues.Keys.Where(value => IsWithingBounds(value, integerImageSetting)).ToReadOnlyList();
        }

        private static bool IsWithingBounds(int? value, IntegerImageSetting integerImageSetting)
        {
            // A lifted comparison with a null bound is false, so a setting without a minimum or a
            // maximum yields no known values. Example: a minimum of 0 and a maximum of 20 keep
            // gain values 0, 7 and 14.
            return integerImageSetting.MinimumValue <= value && value <= integerImageSetting.MaximumValue;
        }

        /// <summary>
        /// Keys are the raw parameter values and values are the labels offered for them.
        /// </summary>
        private static readonly IDictionary<int, string> KnownMaxShutterValues = new Dictionary<int, string>
        {
            {15, "1/66500"},
            {20, "1/50000"},
            {31, "1/32500"},
            {40, "1/25000"},
            {50, "1/20000"},
            {100, "1/10000"},
            {200, "1/5000"},
            {250, "1/4000"},
            {500, "1/2000"},
            {1000, "1/1000"},
            {2000, "1/500"},
            {4000, "1/250"},
            {8333, "1/120"},
            {10000, "1/100"},
            {16666, "1/60"},
            {20000, "1/50"},
            {33333, "1/30"},
            {40000, "1/25"},
            {66667, "1/15"},
            {83333, "1/12"},
            {100000, "1/10"},
            {166666, "1/6"},
            {200000, "1/5"},
            {250000, "1/4"},
            {500000, "1/2"},
            {1000000, "1"},
            {2000000, "2"}
        };

        private static readonly IDictionary<int, string> KnownMaxGainValues = new Dictionary<int, string>
        {
            {0, "0"},
            {7, "3"},
            {14, "6"},
            {21, "9"},
            {29, "12"},
            {36, "15"},
            {43, "18"},
            {50, "21"},
            {57, "24"},
            {64, "27"},
            {71, "30"},
            {79, "33"},
            {86, "36"},
            {93, "39"},
            {100, "42"}
        };
    }
}
