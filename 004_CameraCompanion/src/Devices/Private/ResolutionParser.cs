/*
 * Derives one image height from a device's resolution property. It splits the comma-separated
 * list, parses each entry, and returns the height of the entry with the largest pixel area,
 * falling back to a default height when nothing is listed.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using CameraCompanion.Configuration.Caching;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Media.StreamProfiles.Resolutions;
using Axis.Vapix.Parameters;

namespace CameraCompanion.Devices.Private
{
    internal class ResolutionParser : IResolutionParser
    {
        internal static readonly int DefaultImageHeight = 1944;

        private const char ResolutionSeparator = ',';

        private static readonly IReadOnlyList<string> RequestParametersInternal =
            new[] { Axis.Vapix.Parameters.Properties.Image.Resolution };

        public IReadOnlyList<string> RequestParameters => RequestParametersInternal;

        public int ParseValue(NameValueCollection parameterResponse)
        {
            var resolutions = ParseResolutions(parameterResponse);

            // If any entry is marked native, non-native entries are ignored even when they are
            // larger; otherwise all entries compete.
            if (resolutions.Any(r => r.IsNative == true))
            {
                resolutions = resolutions.Where(r => r.IsNative == true);
            }

            // For example, non-native 1280×720 and 1920×1080 have areas 921,600 and 2,073,600, so
            // 1080 is returned. An empty or blank property yields the default 1944.
            return resolutions
                       .OrderByDescending(r => r.Height * r.Width)
                       .FirstOrDefault()
                       ?.Height ?? DefaultImageHeight;
        }

        private static IEnumerable<Resolution> ParseResolutions(NameValueCollection parameters)
        {
            var resolutionString = parameters[Axis.Vapix.Parameters.Properties.Image.Resolution];

            if (!string.IsNullOrWhiteSpace(resolutionString))
            {
                return resolutionString.Split(ResolutionSeparator)
                    .Select(resolution => VideoResolutionConverter.ParseResolution(resolution, AspectRatio.Unknown));
            }

            return Enumerable.Empty<Resolution>();
        }
    }
}
