/*
 * Finds stream profiles for a camera by name: the default high profile, the default low profile,
 * and the profile that an action rule names. The overloads taking a Camera read the available
 * profiles from the stream-profile cache by camera id and convert the camera to a VapixCamera.
 * They then ask the default-profile service for the name. The other overloads use a profile list
 * and VapixCamera the caller already has. Matching uses string Equals, an exact, case-sensitive
 * comparison.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using CameraCompanion.Cameras;
using CameraCompanion.Media.StreamProfiles;
using Axis.Vapix.ActionRules;
using System.Web;

namespace CameraCompanion.Recordings.Profiles.Settings
{
    internal class StreamProfileHelper: IStreamProfileHelper
    {
        /// <summary>
        /// Query-string key whose value names the profile inside the stream-options parameter.
        /// </summary>
        private const string StreamProfile = "streamprofile";
        /// <summary>
        /// Key of the action parameter that holds the stream options as a URL query string.
        /// </summary>
        private const string StreamOptions = "stream_options";

        private readonly IDefaultStreamProfileService defaultStreamProfileService;
        private readonly IStreamProfilesCache streamProfileCache;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;

        public StreamProfileHelper(IDefaultStreamProfileService defaultStreamProfileService, IStreamProfilesCache streamProfileCache, IToVapixDeviceConverter toVapixDeviceConverter)
        {
            this.defaultStreamProfileService = defaultStreamProfileService;
            this.streamProfileCache = streamProfileCache;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
        }

        public async Task<StreamProfile> GetHighStreamProfileAsync(IEnumerable<StreamProfile> availableProfiles, VapixCamera vapixCamera)
        {
            var name = await defaultStreamProfileService.GetDefaultHighProfileNameAsync(vapixCamera);
            // Returns null when no profile has the name and throws InvalidOperationException if
            // more than one does.
            return availableProfiles.SingleOrDefault(p => p.Name.Equals(name));
        }

        public async Task<StreamProfile> GetHighStreamProfileAsync(Camera camera)
        {
            var availableProfiles = await streamProfileCache.GetStreamProfilesAsync(camera.Id);
            var vapixCamera = await toVapixDeviceConverter.ToVapixCameraAsync(camera);
            var name = await defaultStreamProfileService.GetDefaultHighProfileNameAsync(vapixCamera);
            // Same lookup as the overload above, after fetching the profiles and the VapixCamera
            // itself.
            return availableProfiles.SingleOrDefault(p => p.Name.Equals(name));
        }

        public async Task<StreamProfile> GetLowStreamProfileAsync(IEnumerable<StreamProfile> availableProfiles, VapixCamera vapixCamera)
        {
            var name = await defaultStreamProfileService.GetDefaultLowProfileNameAsync(vapixCamera);
            return availableProfiles.SingleOrDefault(p => p.Name.Equals(name));
        }

        public async Task<StreamProfile> GetLowStreamProfileAsync(Camera camera)
        {
            var availableProfiles = await streamProfileCache.GetStreamProfilesAsync(camera.Id);
            var vapixCamera = await toVapixDeviceConverter.ToVapixCameraAsync(camera);
            var name = await defaultStreamProfileService.GetDefaultLowProfileNameAsync(vapixCamera);
            return availableProfiles.SingleOrDefault(p => p.Name.Equals(name));
        }

        public async Task<StreamProfile> GetActionRuleStreamProfileAsync(Camera camera, ActionRule actionRule)
        {
            Parameter.RequiresNotNull(camera);
            Parameter.RequiresNotNull(actionRule);

            var availableProfiles = await streamProfileCache.GetStreamProfilesAsync(camera.Id);
            var streamProfileName = ExtractStreamProfileName(actionRule);

            // Unlike the default lookups this uses Single. A rule naming an absent profile throws
            // InvalidOperationException, and so does a rule without stream options, because a null
            // name matches no profile.
            return availableProfiles.Single(p => p.Name.Equals(streamProfileName));
        }

        private static string ExtractStreamProfileName(ActionRule actionRule)
        {
            // A null rule yields a null name through the ?. operator.
            var parameters = actionRule?.Action.Parameters[StreamOptions];
            if (parameters != null)
            {
                // ParseQueryString URL-decodes the options. Get returns null when the
                // streamprofile key is absent and joins repeated values with commas.
                var queryString = HttpUtility.ParseQueryString(parameters);
                return queryString.Get(StreamProfile);
            }
            return null;
        }

    }
}
