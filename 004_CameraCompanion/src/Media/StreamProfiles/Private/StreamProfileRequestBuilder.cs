/*
 * Builds the parameter collections and query strings sent to a device to add, list and update
 * stream profiles. Add and update requests both encode a profile's settings into one
 * ampersand-joined string through BuildStreamProfileParameters. Add keys that string under the
 * group S, and update keys it under the group named by the profile's Id, composed by
 * ParameterComposer. The list request names the parameter groups that describe existing profiles
 * and the image capabilities.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using Axis.Vapix;
using Axis.Vapix.Parameters;

namespace CameraCompanion.Media.StreamProfiles.Private
{
    // Properties names the parameter definitions here, not the program's CameraCompanion.Properties resources.
    using Properties = Axis.Vapix.Parameters.Properties;

    internal class StreamProfileRequestBuilder : IStreamProfileRequestBuilder
    {
        /// <summary>
        /// The asterisk sits in the group position, so the request is not tied to a single image
        /// index.
        /// </summary>
        private const string AppearanceResolutionParameter = "Image.*.Appearance.Resolution";

        public NameValueCollection MakeAddStreamProfileRequest(string serialNumber, StreamProfile profile)
        {
            var strStreamProfileParams = BuildStreamProfileParameters(serialNumber, profile);

            // Keys use the literal group S, not profile.Id as the update request does.
            return new NameValueCollection()
            {
                { "StreamProfile.S.Name", profile.Name },
                { "StreamProfile.S.Description", profile.Description },
                { "StreamProfile.S.Parameters", strStreamProfileParams }
            };
        }

        public IList<string> MakeListStreamProfileParametersRequest()
        {
            return new[]
            {
                "StreamProfile",
                "ImageSource.I0.Sensor.AspectRatio",
                AppearanceResolutionParameter,
                Properties.Image.Format,
                Properties.System.Soc,
                Properties.System.HardwareID
            };
        }

        public NameValueCollection MakeUpdateStreamProfileRequest(string serialNumber, StreamProfile profile)
        {
            var profileParameters = BuildStreamProfileParameters(serialNumber, profile);
            // For an Id of S0 these compose to StreamProfile.S0.Name, StreamProfile.S0.Description
            // and StreamProfile.S0.Parameters.
            var streamProfileName = ParameterComposer("StreamProfile", profile.Id, "Name");
            var streamProfileDescription = ParameterComposer("StreamProfile", profile.Id, "Description");
            var streamProfileParameters = ParameterComposer("StreamProfile", profile.Id, "Parameters");

            return new NameValueCollection
            {
                { streamProfileName, profile.Name },
                { streamProfileDescription, profile.Description },
                { streamProfileParameters, profileParameters }
            };
        }
        
        /// <summary>
        /// serialNumber is not used by this overload. Each entry becomes key=value and the entries
        /// are joined with '&amp;', e.g. videocodec=h264&amp;fps=30. A null value yields just key=.
        /// </summary>
        public string BuildStreamProfileParameters(string serialNumber, StreamProfile profile)
        {
            var parameters = new Dictionary<string, object>
                                 {
                                     { "videocodec", profile.VideoEncoding },
                                     { "resolution", profile.VideoResolution },
                                     { "fps", profile.FrameRate },
                                 };

            // Zipstream keys appear only when settings are present.
            if (profile.ZipStreamSettings != null)
            {
                // Zipstream
                parameters.Add("videozstrength", profile.ZipStreamSettings.Strength);
                parameters.Add("videozgopmode", profile.ZipStreamSettings.GopMode);
                parameters.Add("videozmaxgoplength", profile.ZipStreamSettings.MaxGopLength);
                parameters.Add("videozfpsmode", profile.ZipStreamSettings.FpsMode);
                parameters.Add("videoframeskipmode", profile.ZipStreamSettings.FrameSkipMode);
            }
            
            // Dictionary.Add throws ArgumentException if an additional parameter repeats a key
            // already added, such as fps. A null AdditionalParameters makes the foreach throw.
            foreach (string parameter in profile.AdditionalParameters)
            {
                parameters.Add(parameter, profile.AdditionalParameters[parameter]);
            }
            
            return string.Join(
                '&'.ToString(),
                parameters.Select(kvp => kvp.Key + "=" + kvp.Value?.ToString()));
        }

        /// <summary>
        /// Produces a device and profile selector, e.g. serial 123 and profile name quality give
        /// device=123&amp;streamprofile=quality.
        /// </summary>
        public string BuildStreamProfileParameters(string serialNumber, string streamProfileName)
        {
            var deviceToStream = "device=" + serialNumber;
            var streamProfile = "streamprofile=" + streamProfileName;

            return deviceToStream + "&" + streamProfile;
        }

        private static string ParameterComposer(string parentGroup, string group, string parameter)
        {
            var strBuilder = new StringBuilder();
            strBuilder.Append(parentGroup);
            strBuilder.Append(".");
            strBuilder.Append(group);
            strBuilder.Append(".");
            strBuilder.Append(parameter);

            return strBuilder.ToString();
        }
    }
}
