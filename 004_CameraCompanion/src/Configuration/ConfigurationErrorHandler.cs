/*
 * Shows error dialogs for cameras or devices, but only while the site session reports a logged-in
 * user. Each of the three public entry points checks that session state and then hands off to one
 * of two helpers. The camera helper first drops cameras that the camera service no longer knows,
 * then shows the basic error dialog for the rest. The device helper shows the extended dialog for
 * whatever devices it is given. Injected factory delegates build the dialog view models, and the
 * view service displays them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CameraCompanion.Cameras;
using CameraCompanion.Common.UI.Progress;
using CameraCompanion.Devices;
using CameraCompanion.Sites;
using Axis.UI.Mvvm;

namespace CameraCompanion.Configuration
{
    public class ConfigurationErrorHandler : IConfigurationErrorHandler
    {
        private readonly IViewService viewService;
        private readonly ICameraService cameraService;
        private readonly ISiteSession siteSession;
        /// <summary>
        /// Builds the camera dialog's view model from the cameras that are still present, not from
        /// everything that was passed in.
        /// </summary>
        private readonly Func<IEnumerable<Camera>, IErrorDialogViewModel> cameraErrorDialogProvider;
        private readonly Func<IEnumerable<Device>, IErrorDialogExtendedViewModel> deviceErrorDialogProvider;

        public ConfigurationErrorHandler(
            IViewService viewService,
            ICameraService cameraService,
            ISiteSession siteSession,
            Func<IEnumerable<Camera>, IErrorDialogViewModel> cameraErrorDialogProvider,
            Func<IEnumerable<Device>, IErrorDialogExtendedViewModel> deviceErrorDialogProvider)
        {
            this.viewService = viewService;
            this.cameraService = cameraService;
            this.siteSession = siteSession;
            this.cameraErrorDialogProvider = cameraErrorDialogProvider;
            this.deviceErrorDialogProvider = deviceErrorDialogProvider;
        }

        public virtual void ShowErrorDialog(IEnumerable<Camera> cameras)
        {
            if (siteSession.IsLoggedIn)
            {
                ShowErrorMessageDialog(cameras);
            }
        }

        public void ShowErrorDialog(IEnumerable<Device> devices)
        {
            if (siteSession.IsLoggedIn)
            {
                ShowErrorMessageDialog(devices);
            }
        }

        public void ShowErrorDialog(Device device)
        {
            if (siteSession.IsLoggedIn)
            {
                // A single device is wrapped in a one-element array so it takes the same path as a
                // sequence.
                ShowErrorMessageDialog(new[] {device});
            }
        }

        protected void ShowErrorMessageDialog(IEnumerable<Camera> cameras)
        {
            // A camera for which TryGetCamera returns null counts as removed and gets no error.
            // ToList runs the lookup once, so the Any check and the dialog see the same list.
            var camerasNotRemoved = cameras.Where(camera => cameraService.TryGetCamera(camera.Id) != null).ToList();
            if (camerasNotRemoved.Any())
            {
                viewService.ShowDialog<ErrorDialog>(cameraErrorDialogProvider(camerasNotRemoved));
            }
        }

        private void ShowErrorMessageDialog(IEnumerable<Device> devices)
        {
            // Unlike the camera path, devices are not checked for removal; an empty sequence shows
            // nothing.
            if (devices.Any())
            {
                viewService.ShowDialog<ErrorDialogExtended>(deviceErrorDialogProvider(devices));
            }
        }
    }
}
