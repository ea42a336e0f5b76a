/*
 * Builds a filtered list of internet-site cameras from the given sites and the discovered cameras,
 * and also receives an update callback.
 */
using System;
using System.Collections.Generic;
using CameraCompanion.Sites.InternetSites;

namespace CameraCompanion.Cameras.AddCameras.OtherSites
{
    internal interface ICamerasFromOtherSitesService
    {
        IEnumerable<IInternetCameraViewModel> GenerateFilteredCameraList(IEnumerable<InternetSite> internetSites, ICameraCollection discoveredCameras, Action updateAction);
    }
}
