using System;
using CameraCompanion.Sites;

namespace CameraCompanion.LogIn
{
    /// <summary>
    /// Service for logging out of devices.
    /// </summary>
    public interface ILogOutService
    {
        /// <summary>
        /// Raised before devices are logged out, so listeners can release their sessions.
        /// </summary>
        event EventHandler LoggingOut;

        /// <summary>
        /// Determines if any logout has already been performed.
        /// </summary>
        bool HasLoggedOutAtLeastOnce { get; }

        /// <summary>
        /// The site we have already logged out from and are switching to another site.
        /// </summary>
        Site SwitchingToSite { get; set; }


        /// <summary>
        /// Pass a site when switching to it; null means a plain log-out.
        /// </summary>
        void LogOut(Site switchingToSite = null);
    }
}
