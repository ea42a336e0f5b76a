namespace Common.Telemetry
{
    /// <summary>
    /// Indicates a specific aspect of an operation or other event, such as the type of error or event (for
    /// example, Failure or Success).
    /// </summary>
    /// <remarks>
    /// This parameter represents what the users "clicked" inside
    /// WITness: Config or New or Finish or something else.
    /// It's not intended for us to see any error codes here.
    /// </remarks>
    public enum TelemetryCategory
    {
        /// <summary>
        /// Indicates that the track was captured for a general action where the user did not specifically interact
        /// with the Analytics dialog box. This action is the commonly used category type and the default setting.
        /// </summary>
        Usage,

        /// <summary>
        /// Indicates that the track was captured because an application or operating system exception triggered an
        /// operation.
        /// </summary>
        Exception,

        /// <summary>
        /// Indicates that the track was captured because an unexpected state that triggered an operation.
        /// </summary>
        Error,

        /// <summary>
        /// Indicates that statistical feedback regarding the experiences provided to the customer.
        /// </summary>
        Result,

        /// <summary>
        /// Indicates that a test state for packaging and validation purposes. This setting should be removed by
        /// developers before their app ships.
        /// </summary>
        Test,

        /// <summary>
        /// Indicates that a track is from a site
        /// </summary>
        Site,

        /// <summary>
        /// Indicates that the track is a regular system track (CPU, RAM, etc).
        /// </summary>
        System,
        ApplicationEvents,
        Button,
        CameraManagement,
        Cameras,
        Configuration,
        LoggingIn,
        Ui,
        UserActions,
        WizardInstall,
    }
}
