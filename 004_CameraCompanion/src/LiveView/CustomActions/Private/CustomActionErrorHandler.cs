/*
 * Shows an error message box naming a custom action and its camera when that action fails, unless
 * the failure no longer applies. It first requires a camera and a non-blank action name. It then
 * drops the message silently when the site session is logged out or the camera service no longer
 * finds the camera's id.
 */
namespace CameraCompanion.LiveView.CustomActions.Private
{
    using System.Globalization;
    using System.Windows;
    using Axis.Core.Contracts;
    using Axis.Core.DependencyInjection;
    using Axis.UI.Mvvm;
    using Cameras;
    using Sites;

    /// <summary>
    /// Shows an error message if custom action on camera fails.
    /// </summary>
    [SingleInstance]
    internal class CustomActionErrorHandler : ICustomActionErrorHandler
    {
        private readonly ISiteSession siteSession;
        private readonly ICameraService cameraService;
        private readonly IViewService viewService;

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomActionErrorHandler"/> class
        /// </summary>
        /// <param name="siteSession">Site session instance.</param>
        /// <param name="cameraService">Camera service instance.</param>
        /// <param name="viewService">View service instance.</param>
        public CustomActionErrorHandler(ISiteSession siteSession, ICameraService cameraService, IViewService viewService)
        {
            this.cameraService = cameraService;
            this.siteSession = siteSession;
            this.viewService = viewService;
        }

        /// <inheritdoc/>
        public void Handle(Camera camera, string customActionName)
        {
            Parameter.RequiresNotNull(camera);
            Parameter.RequiresNotNullOrWhiteSpace(customActionName);

            // A failure reported after logout, or after the camera is gone from the camera
            // service, is ignored, so no dialog appears for a session or camera that no longer
            // exists.
            if (!this.siteSession.IsLoggedIn || this.cameraService.TryGetCamera(camera.Id) == null)
            {
                return;
            }

            // The localized format string receives the action name as argument 0 and the camera
            // name as argument 1. Formatting uses the current culture.
            this.viewService.ShowMessageBox(
                string.Format(
                    CultureInfo.CurrentCulture,
                    Properties.Resources.CustomActionErrorHandler_ErrorMessage,
                    customActionName, 
                    camera.Name),
                Properties.Resources.CustomActionErrorHandler_Caption,
                MessageBoxButton.OK,
                MessageBoxImage.Error);
        }
    }
}
