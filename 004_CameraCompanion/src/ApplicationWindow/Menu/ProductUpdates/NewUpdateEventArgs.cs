using System;

namespace CameraCompanion.ApplicationWindow.Menu.ProductUpdates
{
    /// <summary>
    /// Carries information when a new application update is available.
    /// </summary>
    public class NewUpdateEventArgs : EventArgs
    {
        /// <summary>
        /// Create a <see cref="NewUpdateEventArgs"/>.
        /// </summary>
        /// <param name="isUpdateInitiatedByUser">True if this update is initiated by the user.</param>
        public NewUpdateEventArgs(bool isUpdateInitiatedByUser)
        {
            // Callers use this to skip the balloon when the user asked for the check.
            IsUpdateInitiatedByUser = isUpdateInitiatedByUser;
        }

        /// <summary>
        /// True if update is initiated by user. (False if initiated at application launch)
        /// </summary>
        public bool IsUpdateInitiatedByUser { get; private set; }
    }
}
