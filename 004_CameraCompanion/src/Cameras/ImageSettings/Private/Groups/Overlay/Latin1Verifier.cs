/*
 * Tests whether characters fall in two inclusive code ranges, 32 to 127 and 160 to 255, so codes 0
 * to 31, 128 to 159 and anything above 255 fail.
 */
using static System.Linq.Enumerable;

namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.Overlay
{
    internal static class Latin1Verifier
    {
        private const int LowerLatin1CharValue = 32;
        private const int UpperLatin1CharValue = 127;
        private const int LowerLatin1SupplementCharValue = 160;
        private const int UpperLatin1SupplementCharValue = 255;

        public static bool IsLatin1Compatible(string value)
        {
            // An empty string passes because All holds over no elements; a null string makes All
            // throw.
            return value.All(IsCharacterLatin1);
        }

        public static bool IsCharacterLatin1(char character)
        {
            return IsEqualOrBetweenLimits(character, LowerLatin1CharValue, UpperLatin1CharValue) ||
                   IsEqualOrBetweenLimits(character, LowerLatin1SupplementCharValue, UpperLatin1SupplementCharValue);
        }

        private static bool IsEqualOrBetweenLimits(int number, int lowerLimit, int upperLimit)
        {
            return number >= lowerLimit && number <= upperLimit;
        }
    }
}
