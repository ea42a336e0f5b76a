/*
 * Carries the update callback, camera and site that an InternetCameraViewModel is built from. All
 * three are checked by Parameter.RequiresNotNull, and the private setters are only assigned in the
 * constructor, so the values stay as passed.
 */
namespace CameraCompanion.Cameras.AddCameras.OtherSites
{
    using System;
    using Axis.Core.Contracts;
    using CameraCompanion.Sites.InternetSites;
    using CameraCompanion.Sites.InternetSites.Models;

    internal class InternetCameraViewModelParameters
    {
        public InternetCameraViewModelParameters(Action updateAction, InternetCamera camera, InternetSite site)
        {
            Parameter.RequiresNotNull(updateAction);
            Parameter.RequiresNotNull(camera);
            Parameter.RequiresNotNull(site);

            this.UpdateAction = updateAction;
            this.Camera = camera;
            this.Site = site;
        }

        public Action UpdateAction { get; private set; }

        public InternetCamera Camera { get; private set; }
        public InternetSite Site { get; private set; }
    }
}
