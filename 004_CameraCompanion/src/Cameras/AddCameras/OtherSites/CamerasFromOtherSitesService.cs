/*
 * Builds the list of cameras from internet sites that can be offered for adding. When the session
 * is logged in, the current site is removed by name. Each remaining site's cameras are dropped if
 * they already appear among the discovered cameras, and the rest become view models through the
 * injected factory with the shared update callback. A final pass, again only when logged in,
 * removes cameras whose serial number and video source are already stored for the current site.
 */
namespace CameraCompanion.Cameras.AddCameras.OtherSites
{
    using Axis.Core.Contracts;
    using CameraCompanion.Cameras.AddCameras.Items;
    using CameraCompanion.Properties;
    using CameraCompanion.Settings;
    using CameraCompanion.Sites;
    using CameraCompanion.Sites.InternetSites;
    using global::Common.Settings;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    internal class CamerasFromOtherSitesService : ICamerasFromOtherSitesService
    {
        private readonly ISiteService siteService;
        private readonly IApplicationSiteSettingsRepository applicationSiteSettingsRepository;
        private readonly ISiteSession siteSession;
        private readonly Func<InternetCameraViewModelParameters, IInternetCameraViewModel> provider;

        public CamerasFromOtherSitesService(
            ISiteService siteService,
            IApplicationSiteSettingsRepository applicationSiteSettingsRepository,
            ISiteSession siteSession, 
            Func<InternetCameraViewModelParameters, IInternetCameraViewModel> cameraProvider)
        {
            this.siteService = siteService;
            this.applicationSiteSettingsRepository = applicationSiteSettingsRepository;
            this.siteSession = siteSession;
            this.provider = cameraProvider;
        }

        public IEnumerable<IInternetCameraViewModel> GenerateFilteredCameraList(IEnumerable<InternetSite> internetSites, ICameraCollection discoveredCameras, Action updateAction)
        {
            Parameter.RequiresNotNull(internetSites);
            Parameter.RequiresNotNull(discoveredCameras);
            Parameter.RequiresNotNull(updateAction);

            // Materialized once so the later filtering and enumeration don't re-run the caller's
            // query.
            internetSites = internetSites.ToList();

            var sites = internetSites;
            if (siteSession.IsLoggedIn)
            {
                var currentSiteName = siteService.CurrentSite.Name;
                // Sites are excluded by name with a case-sensitive ordinal comparison, not by Id.
                sites = internetSites.Where(site => !site.Name.Equals(currentSiteName)).ToList();
            }
            
            var cameras = FilterAndCreateCameras(sites, discoveredCameras, updateAction);

            if (siteSession.IsLoggedIn)
            {
                // Stored cameras are looked up by the current site's Id, whereas the site filter
                // above used its name.
                var camerasInCurrentSite = this.applicationSiteSettingsRepository.GetCamerasForSite(this.siteService.CurrentSite.Id);
                cameras = cameras.Where(internetCamera => !IsCameraInCurrentSite(camerasInCurrentSite, internetCamera)).ToList();
            }
            return cameras;
        }

        private static bool IsCameraInCurrentSite(IEnumerable<StoredCamera> camerasInCurrentSite, IInternetCameraViewModel internetCamera)
        {
            // A stored camera matches when its serial number equals the view model's, ignoring
            // case, and the video source index is the same. Stored ABC1 source 1 removes internet
            // abc1 source 1 but not abc1 source 0.
            return camerasInCurrentSite.Contains(
                camera => camera.SerialNumber.Equals(internetCamera.Serial, StringComparison.OrdinalIgnoreCase) && camera.VideoSourceIndex.Equals(internetCamera.VideoSourceIndex));
        }

        private IEnumerable<IInternetCameraViewModel> FilterAndCreateCameras(IEnumerable<InternetSite> sites, ICameraCollection discoveredCameras, Action updateAction)
        {
            // These queries are deferred, so each check below re-enumerates discoveredCameras for
            // every site camera. Password items without a serial are left out, which keeps the
            // Equals call in IsPasswordItem off a null serial.
            var discoveredInternetItems = discoveredCameras.Where(item => item.InternetCameraInfo != null);
            var discoveredCameraItems = discoveredCameras.GetCameraItems().Where(item => item.InternetCameraInfo == null);
            var discoveredPasswordItems = discoveredCameras.GetPasswordItems().Where(item => item.SerialNumber != null);

            var cameraList = new List<IInternetCameraViewModel>();
            foreach (var site in sites)
            {
                var cameras = site.Cameras.Where(
                    camera => !IsPasswordItem(discoveredPasswordItems, camera) &&
                              !IsDiscoveredItem(discoveredCameraItems, camera) &&
                              !IsDiscoveredInternetItem(discoveredInternetItems, camera)
                );

                // Each surviving camera gets its own view model carrying the shared updateAction
                // and the site it came from.
                cameraList.AddRange(cameras.Select(internetCamera => this.provider.Invoke(new InternetCameraViewModelParameters(updateAction, internetCamera, site))));
            }


            return cameraList;
        }

        private static bool IsDiscoveredInternetItem(IEnumerable<IItemViewModel> discoveredItems, Sites.InternetSites.Models.InternetCamera camera)
        {
            // Internet items match on address, not serial. They need the same external port, an
            // address equal to either the host name or the external address text, and the same
            // video source index, so another source of the same device still passes.
            return discoveredItems.Any(item => item.Port == camera.ExternalPort && (item.Address == camera.HostName || item.Address == camera.ExternalAddress.ToString()) && item.InternetCameraInfo?.VideoSourceIndex == camera.VideoSource);
        }

        private static bool IsPasswordItem(IEnumerable<IPasswordItemViewModel> discoveredPasswordItems, Sites.InternetSites.Models.InternetCamera camera)
        {
            return discoveredPasswordItems.Contains(item => item.SerialNumber.Equals(camera.SerialNumber, StringComparison.OrdinalIgnoreCase));
        }

        private static bool IsDiscoveredItem(IEnumerable<ICameraItemViewModel> discoveredCameraItems, Sites.InternetSites.Models.InternetCamera camera)
        {
            // Camera items match on serial alone, so every video source of a locally discovered
            // device is dropped. A site listing sources 0 and 1 of that serial contributes
            // neither.
            return discoveredCameraItems.Contains(item => item.SerialNumber.Equals(camera.SerialNumber, StringComparison.OrdinalIgnoreCase));
        }
    }
}
