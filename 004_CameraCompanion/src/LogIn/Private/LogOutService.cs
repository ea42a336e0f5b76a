/*
 * Logs out of the current site. It records device-count telemetry, raises LoggingOut, ends the
 * site session, clears the resolutions cache and stores the site being switched to, if any.
 * LoggingOut is raised before the session is ended, so handlers run while the session is still
 * active.
 */
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using CameraCompanion.Media.StreamProfiles.Resolutions;
using CameraCompanion.Sites;
using CameraCompanion.Telemetry;
using System;

namespace CameraCompanion.LogIn.Private
{
    [SingleInstance]
    internal class LogOutService : ILogOutService
    {
        private readonly IResolutionsService resolutionsService;
        private readonly ISiteSession siteSession;
        private readonly ISiteInformationTracker siteInformationTracker;

        public event EventHandler LoggingOut;

        /// <summary>
        /// Set on the first logout and never reset here.
        /// </summary>
        public bool HasLoggedOutAtLeastOnce { get; private set; }

        /// <summary>
        /// Overwritten on every LogOut call. It is null when the logout is not a site switch.
        /// </summary>
        public Site SwitchingToSite { get; set; }

        public LogOutService(IResolutionsService resolutionsService,
                             ISiteSession siteSession,
                             ISiteInformationTracker siteInformationTracker)
        {
            this.resolutionsService = resolutionsService;
            this.siteSession = siteSession;
            this.siteInformationTracker = siteInformationTracker;
        }

        public void LogOut(Site switchingToSite = null)
        {
            var switchingToSiteText = switchingToSite == null ? string.Empty : " (Switching Site)";

            Log.Info("ControlEvent - Logging out" + switchingToSiteText);

            siteInformationTracker.TrackNumberOfCameras();
            siteInformationTracker.TrackNumberOfNonCameraDevices();
            // Started without being awaited, so the logout goes on while it runs.
            siteInformationTracker.TrackAllNonCameraDevicesAsync().FailOnFaulted();

            OnLoggingOut();
            siteSession.EndSession();
            HasLoggedOutAtLeastOnce = true;

            // Started without being awaited, after the session has ended.
            resolutionsService.ClearCacheExceptAsync(null).FailOnFaulted();

            SwitchingToSite = switchingToSite;
            Log.Info("Logged out" + switchingToSiteText);
        }

        private void OnLoggingOut() => LoggingOut?.Invoke(this, EventArgs.Empty);
    }
}
