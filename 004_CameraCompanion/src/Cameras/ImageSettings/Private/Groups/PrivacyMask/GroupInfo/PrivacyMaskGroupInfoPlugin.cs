/*
 * Looks up a camera's privacy mask resolution string, with no cancellation token, and wraps the
 * parsed value in a PrivacyMaskGroupInfo. An empty, null or unparsable string still yields an info
 * object, holding null. PrivacyMaskSettingsParser treats that null as a cue to read the resolution
 * from the parameter tree.
 */
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using CameraCompanion.Cameras.ImageSettings.Private.GroupInfo;
using CameraCompanion.Devices.ResolutionFinder;

namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.PrivacyMask.GroupInfo
{
    internal class PrivacyMaskGroupInfoPlugin : IGroupInfoRetriever
    {
        private readonly IResolutionFinderService resolutionFinderService;

        public PrivacyMaskGroupInfoPlugin(IResolutionFinderService resolutionFinderService)
        {
            this.resolutionFinderService = resolutionFinderService;
        }

        public async Task<IGroupInfo> RetrieveInfoAsync(Camera camera)
        {
            // A null camera is rejected before anything is logged or requested.
            Parameter.RequiresNotNull(camera);
            Log.Info($"Retrieving group info for {camera}.");

            var privacyMaskResolutionString =
                await resolutionFinderService.TryGetPrivacyMaskResolutionAsync(camera.Device, System.Threading.CancellationToken.None);
            if (!string.IsNullOrEmpty(privacyMaskResolutionString) &&
                Resolution.TryParse(privacyMaskResolutionString, out var privacyMaskResolution))
            {
                return new PrivacyMaskGroupInfo(privacyMaskResolution);
            }

            return new PrivacyMaskGroupInfo(null);
        }
    }
}
