/*
 * Chooses, from a camera's reported resolutions, the one whose pixel count is nearest a target. It
 * prefers resolutions of a requested or implied aspect ratio and falls back to all known
 * resolutions. CalculateBestResolution narrows the candidate set, and TakeClosest reduces it
 * pairwise through CompareResolution.
 */
using Axis.Core.Contracts;
using Axis.Core.DependencyInjection;
using Axis.Core.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CameraCompanion.Media.StreamProfiles.Resolutions.Private
{
    class DesiredResolutionService : IDesiredResolutionService
    {
        /// <summary>
        /// A non-Unknown desiredAspectRatio overrides the target's own ratio. If neither is known,
        /// only pixel count matters.
        /// </summary>
        public Resolution CalculateBestResolution(IEnumerable<Resolution> cameraResolutions, Resolution targetResolution, AspectRatio desiredAspectRatio = AspectRatio.Unknown)
        {
            Parameter.RequiresNotNull(cameraResolutions, nameof(cameraResolutions));
            Parameter.Requires(cameraResolutions.Any(), nameof(cameraResolutions));

            // Entries equal to UnknownResolution are dropped after the Any check. If every entry
            // is unknown, the filtered set is empty and TakeClosest's Requires check rejects it.
            var usableResolutions = cameraResolutions.Where(resolution => resolution != Resolution.UnknownResolution);

            var targetAspectRatio = desiredAspectRatio == AspectRatio.Unknown 
                ? targetResolution.AspectRatio
                : desiredAspectRatio;

            if (targetAspectRatio == AspectRatio.Unknown)
            {
                return TakeClosest(usableResolutions, targetResolution.PixelCount);
            }

            var resolutionsOfDesiredAspectRatio = usableResolutions.Where(resolution => resolution.AspectRatio == targetAspectRatio);

            // If the camera offers nothing in the target ratio, the closest resolution of any
            // ratio is returned.
            return resolutionsOfDesiredAspectRatio.Any()
                ? TakeClosest(resolutionsOfDesiredAspectRatio, targetResolution.PixelCount)
                : TakeClosest(usableResolutions, targetResolution.PixelCount);
        }

        private static Resolution TakeClosest(IEnumerable<Resolution> resolutions, int desiredPixelCount)
        {
            Parameter.Requires(resolutions.Any(), nameof(resolutions));

            // Each pair is reduced to whichever resolution CompareResolution returns, so the
            // survivor is the one nearest desiredPixelCount.
            return resolutions.Min((r1, r2) => CompareResolution(r1, r2, desiredPixelCount));
        }

        private static Resolution CompareResolution(Resolution resolution1, Resolution resolution2, int desiredPixelCount)
        {
            var differenceToOriginalPixelCount = Math.Abs(resolution1.PixelCount - desiredPixelCount);
            var differenceToNewPixelCount = Math.Abs(resolution2.PixelCount - desiredPixelCount);

            // Example with a desired count of 1000000: 1280x720 (921600, off by 78400) beats
            // 1280x960 (1228800, off by 228800). On equal distance the second argument wins.
            return differenceToOriginalPixelCount < differenceToNewPixelCount
                ? resolution1
                : resolution2;
        }
    }
}
