namespace CameraCompanion.LogIn
{
    /// <summary>
    /// The different results of logging in.
    /// </summary>
    public enum LogInResult
    {
        /// <summary>
        /// Log in was successful.
        /// </summary>
        Ok,
        /// <summary>
        /// Failed to log in because of invalid credentials.
        /// </summary>
        InvalidCredentials,
        /// <summary>
        /// Failed to log in because the device did not respond.
        /// </summary>
        NoContact,
        /// <summary>
        /// The log in was canceled.
        /// </summary>
        Canceled,
        /// <summary>
        /// The site was removed. Retry log in.
        /// </summary>
        SiteRemoved,
        /// <summary>
        /// Something went wrong while connecting to site manager. Retry log in.
        /// </summary>
        SiteSyncFailed,
        /// <summary>
        /// The device presented a certificate that is not trusted.
        /// </summary>
        UntrustedCertificate
    }

    /// <summary>
    /// A narrower result for one device, holding only success or invalid credentials.
    /// </summary>
    public enum LogInResultForDevice
    {
        /// <summary>
        /// Log in was successful.
        /// </summary>
        Ok,
        /// <summary>
        /// Failed to log in because of invalid credentials.
        /// </summary>
        InvalidCredentials
    }
}
