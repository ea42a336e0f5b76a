/*
 * Creates a site in three ordered steps. First the new site becomes the current one. Next an
 * administrator session is started with the given password. Only after that are the given cameras
 * and non-camera devices added, and that adding step is the only awaited work in the method.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.NonCameraDevices;
using CameraCompanion.Sites.Access.User;

namespace CameraCompanion.Sites.Private
{
    internal class CreateSiteService : ICreateSiteService
    {
        private readonly ISiteService siteService;
        private readonly IAddDeviceToSiteService addDeviceToSiteService;
        private readonly ISiteSession siteSession;

        public CreateSiteService(ISiteService siteService, IAddDeviceToSiteService addDeviceToSiteService, ISiteSession siteSession)
        {
            this.siteService = siteService;
            this.addDeviceToSiteService = addDeviceToSiteService;
            this.siteSession = siteSession;
        }

        public async Task CreateSiteAsync(string siteName, string password, IEnumerable<AddableCamera> cameras, IEnumerable<NonCameraDevice> nonCameraDevices)
        {
            siteService.AddNewCurrentSite(siteName);
            siteSession.StartSession(UserAccessLevel.Administrator, password, false);
            await addDeviceToSiteService.AddDevicesAsync(cameras, nonCameraDevices, false);
        }
    }
}
