/*
 * Adds cameras through the camera service and, in the second method, then synchronizes the current
 * internet site. The cameras are added first and synchronously. A web failure during
 * synchronization is logged as a warning and swallowed, so the cameras stay added and the returned
 * task completes normally. Other exception types propagate to the caller.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Axis.Core.Logging;
using Axis.Web;
using CameraCompanion.Sites.InternetSites;

namespace CameraCompanion.Cameras.Private
{
    internal class AddCameraService : IAddCameraService
    {
        private readonly ICameraService cameraService;
        private readonly IInternetSiteSyncService internetSiteSyncService;

        public AddCameraService(ICameraService cameraService, IInternetSiteSyncService internetSiteSyncService)
        {
            this.cameraService = cameraService;
            this.internetSiteSyncService = internetSiteSyncService;
        }

        public void AddCameras(IEnumerable<AddableCamera> cameras)
        {
            this.cameraService.AddRange(cameras);
        }

        public async Task AddCamerasAndUpdateInternetSiteAsync(IEnumerable<AddableCamera> cameras)
        {
            AddCameras(cameras);

            try
            {
                // CancellationToken.None means this synchronization cannot be cancelled from here.
                await this.internetSiteSyncService.SynchronizeCurrentSiteAsync(true, System.Threading.CancellationToken.None);
            }
            catch (AxisWebException exception)
            {
                Log.Warn("An error occurred with the request to SolmeBex. {0}", exception);
            }
        }
    }
}
