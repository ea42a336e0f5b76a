namespace CameraCompanion.ApplicationWindow.Menu.ProductUpdates
{
    /// <summary>
    /// Update check result. 
    /// </summary>
    public enum UpdateResult
    {
        /// <summary>
        /// Current application version is up to date.
        /// </summary>
        UpToDate,

        /// <summary>
        /// A new version exists and can be installed.
        /// </summary>
        NewVersionExists,

        /// <summary>
        /// Available updates could not be checked due to server communication error.
        /// </summary>
        NoContact,

        /// <summary>
        /// Error occurred during check.
        /// </summary>
        Error,

        /// <summary>
        /// Update check was canceled.
        /// </summary>
        Canceled
    }
}
