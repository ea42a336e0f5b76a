/*
 * Reduces lists of resolutions for selection: duplicates by size are removed first, then all are
 * sorted by pixel count, or only low ones plus the largest are kept, or only one quality band is
 * kept.
 */
namespace CameraCompanion.Media.StreamProfiles.Resolutions
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using global::Common.Extensions;

    internal static class ResolutionFilter
    {
        public static IEnumerable<Resolution> FilterResolutions(
            IEnumerable<Resolution> resolutions,
            bool limitResolutions)
        {
            var distinctResolutions = resolutions.Distinct().ToReadOnlyList();

            if (!limitResolutions)
            {
                return distinctResolutions
                    .OrderBy(resolution => resolution.PixelCount)
                    .ToReadOnlyList();
            }

            // Example with limiting: 320x240, 640x480, 1280x720, 1920x1080 keeps 320x240 and
            // 640x480, adds 1920x1080, and sorts them ascending.
            var lowResolutionsList = FilterLowResolutions(distinctResolutions).ToList();

            // At least one resolution is needed here, since First throws on an empty sequence;
            // among equal pixel counts the earliest in input order is taken.
            var highestResolution = GetHighestResolution(distinctResolutions);

            // Contains uses size equality, so the largest is not added twice when it is itself
            // low.
            if (!lowResolutionsList.Contains(highestResolution))
            {
                lowResolutionsList.Add(highestResolution);
            }

            return lowResolutionsList
                .OrderBy(resolution => resolution.PixelCount)
                .ToReadOnlyList();
        }

        public static IEnumerable<Resolution> FilterResolutionsByQuality(
            IEnumerable<Resolution> resolutions,
            StreamProfileQuality quality)
        {
            switch (quality)
            {
                case StreamProfileQuality.High:
                    return FilterHighResolutions(resolutions.Distinct());
                case StreamProfileQuality.Low:
                    return FilterLowResolutions(resolutions.Distinct());
                default:
                    // Unknown or any other quality throws.
                    throw new ArgumentOutOfRangeException(nameof(quality), quality, null);
            }
        }

        private static IEnumerable<Resolution> FilterLowResolutions(IEnumerable<Resolution> resolutions)
        {
            return resolutions.Where(resolution => resolution.IsLow).ToReadOnlyList();
        }

        private static IEnumerable<Resolution> FilterHighResolutions(IEnumerable<Resolution> resolutions)
        {
            // Resolutions of width 0 match neither band.
            return resolutions.Where(resolution => resolution.IsHigh).ToReadOnlyList();
        }

        private static Resolution GetHighestResolution(IEnumerable<Resolution> resolutions)
        {
            return resolutions
                .OrderByDescending(r => r.PixelCount)
                .First();
        }
    }
}
