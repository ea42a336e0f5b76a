/*
 * Checks that text uses only characters in two inclusive code ranges, 32–127 and 160–255, so
 * control characters below 32, codes 128–159 and anything above 255 are rejected.
 */
using System.Linq;

namespace CameraCompanion.Media.VideoOverlay.Private
{
    internal static class Latin1Verifier
    {
        private const int LowerLatin1CharValue = 32;
        private const int UpperLatin1CharValue = 127;
        private const int LowerLatin1SupplementCharValue = 160;
        private const int UpperLatin1SupplementCharValue = 255;

        public static bool IsLatin1Compatible(string value)
        {
            // All returns true for an empty string, and a null string throws from the LINQ call.
            return value.All(IsCharacterLatin1);
        }

        public static bool IsCharacterLatin1(char character)
        {
            // Both bounds are inclusive, so 'A' (65) and 'é' (233) pass while tab (9) and 150
            // fail.
            return IsEqualOrBetweenLimits(character, LowerLatin1CharValue, UpperLatin1CharValue) ||
                   IsEqualOrBetweenLimits(character, LowerLatin1SupplementCharValue, UpperLatin1SupplementCharValue);
        }

        private static bool IsEqualOrBetweenLimits(int number, int lowerLimit, int upperLimit)
        {
            return number >= lowerLimit && number <= upperLimit;
        }
    }
}
