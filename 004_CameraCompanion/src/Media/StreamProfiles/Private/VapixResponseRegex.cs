/*
 * Regular expressions that pull the group id out of stream profile parameter lines, such as S0
 * from StreamProfile.S0.Name or StreamProfile.S0.Default.Name.
 */
using System.Text.RegularExpressions;

namespace CameraCompanion.Media.StreamProfiles.Private
{
    internal static class VapixResponseRegex
    {
        /// <summary>
        /// The id excludes dots and equals signs, and Multiline lets $ match at each line end. The
        /// unescaped dots between segments match any character.
        /// </summary>
        internal const string StreamProfileNamesRegResponsePattern = @"StreamProfile.(?<id>[^=\.]*).Name$";
        internal const string StreamProfileDefaultNamesRegResponsePattern = @"StreamProfile.(?<id>[^=\.]*).Default.Name$";
        internal const string IdMatchPattern = @"${id}";
        internal static readonly RegexOptions RegexOptions = RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled | RegexOptions.CultureInvariant;

        internal static readonly Regex ListStreamProfilesResponseExp = new Regex(StreamProfileNamesRegResponsePattern, RegexOptions);
        internal static readonly Regex ListStreamProfilesDefaultNameResponseExp = new Regex(StreamProfileDefaultNamesRegResponsePattern, RegexOptions);
    }
}
