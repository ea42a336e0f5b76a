/*
 * Supplies the focus-and-zoom group info for a camera, which carries the camera's current PTZ
 * position, or null when that position is unavailable or the feature is switched off.
 */
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix;
using Axis.Vapix.Ptz;
using CameraCompanion.Cameras.ImageSettings.Private.GroupInfo;
using Common.FeatureToggling;

namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.FocusAndZoom.GroupInfo
{
    internal class FocusAndZoomGroupInfoPlugin : IGroupInfoRetriever
    {
        private readonly IPtzClient ptzClient;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;
        private readonly IFeatureToggleService featureToggleService;

        public FocusAndZoomGroupInfoPlugin(
            IPtzClient ptzClient,
            IToVapixDeviceConverter toVapixDeviceConverter,
            IFeatureToggleService featureToggleService)
        {
            this.ptzClient = ptzClient;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
            this.featureToggleService = featureToggleService;
        }

        public async Task<IGroupInfo> RetrieveInfoAsync(Camera camera)
        {
            camera.RequiresNotNull(nameof(camera));

            // With the feature toggle off, the camera is not contacted and the info carries a null
            // position.
            if (!featureToggleService.ImageSettingsFocusZoomEnabled)
            {
                return new FocusAndZoomGroupInfo(null);
            }

            Log.Info($"Retrieving group info for {camera}.");

            // Stays null if either the conversion or the PTZ request throws a VapixException.
            PtzPosition ptzPosition = null;
            try
            {
                VapixVideoSource vapixVideoSource = await toVapixDeviceConverter.ToVapixVideoSourceAsync(camera);
                ptzPosition = await ptzClient.GetPtzPositionAsync(vapixVideoSource);
            }
            catch (VapixException e)
            {
                // Only VapixException is caught and logged; any other exception propagates to the
                // caller and, through Task.WhenAll, fails the whole group-info retrieval.
                Log.Info($"Failed to retrieve PTZ position. Probably no support for PTZ. Error: {e.Message}");
            }

            return new FocusAndZoomGroupInfo(ptzPosition);
        }
    }
}
