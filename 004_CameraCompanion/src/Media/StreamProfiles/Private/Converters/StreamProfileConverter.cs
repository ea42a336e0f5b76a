using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using AxisStreamProfile = Axis.Vapix.StreamProfiles.StreamProfile;

namespace CameraCompanion.Media.StreamProfiles.Private.Converters
{
    /// <summary>
    /// Converts between the program's stream profiles and those of the stream profile API, whose
    /// stream parameters are the query string the parameter parser and request builder use.
    /// </summary>
    internal static class StreamProfileConverter
    {
        public static IEnumerable<StreamProfile> ConvertStreamProfiles(IEnumerable<AxisStreamProfile> streamProfiles)
            => streamProfiles.Select(p => StreamProfileParameterParser.TryGetStreamProfile(p.Name, new NameValueCollection
            {
                { $"StreamProfile.{p.Name}.Name", p.Name },
                { $"StreamProfile.{p.Name}.Description", p.Description },
                { $"StreamProfile.{p.Name}.Parameters", p.Parameters },
            })).ToList();

        public static AxisStreamProfile ConvertStreamProfiles(StreamProfile streamProfile)
            => new AxisStreamProfile(streamProfile.Name, streamProfile.Description, new StreamProfileRequestBuilder().BuildStreamProfileParameters(null, streamProfile));
    }
}
