namespace Common.Telemetry
{
    /// <summary>
    /// Indicates a specific aspect of your application and different from Category, because Label will track the what?
    /// </summary>
    /// <remarks>
    /// This parameter represents what action that "triggered" the click:
    /// Which config button was pressed, which window close reason was triggered.
    /// </remarks>
    public enum TelemetryLabel
    {
        /// <summary>
        /// Indicates a program start.
        /// </summary>
        ProgramStart,

        /// <summary>
        /// Indicates a program exit.
        /// </summary>
        ProgramExit,

        /// <summary>
        /// Indicates a user action event.
        /// </summary>
        CommandEvent,

        /// <summary>
        /// Indicates information about a camera.
        /// </summary>
        CameraInformation,

        /// <summary>
        /// Indicates information about a device.
        /// </summary>
        DeviceInformation,

        /// <summary>
        /// Indicates the amount of cameras.
        /// </summary>
        NumberOfCameras,

        /// <summary>
        /// Indicates the amount of non-camera devices.
        /// </summary>
        NumberOfNonCameraDevices,

        /// <summary>
        /// Indicates information about non-camera devices.
        /// </summary>
        NonCameraDeviceInformation,

        /// <summary>
        /// Indicates a camera has been removed.
        /// </summary>
        CameraRemoved,

        /// <summary>
        /// Indicates a camera has experienced an error.
        /// </summary>
        CameraError,

        /// <summary>
        /// Indicates the add devices outcome (success, error) and the size of the selected model.
        /// </summary>
        AddDevicesOutcome,

        /// <summary>
        /// Indicates a Test event for local debug and unit test.
        /// </summary>
        Test,

        /// <summary>
        /// Indicates periodic telemetry.
        /// </summary>
        PeriodicTelemetry,

        /// <summary>
        /// Indicates the result of a site login.
        /// </summary>
        SiteLoginResult,

        /// <summary>
        /// Indicates the result of a device login.
        /// </summary>
        DeviceLoginResult,

        /// <summary>
        /// Indicates any error related to storage.
        /// </summary>
        StorageError,

        /// <summary>
        /// Indicates that the configuration drop down submenu has been used and includes the submenu item that was chosen.
        /// </summary>
        ConfigurationViewSubmenuUsed,

        /// <summary>
        /// Indicates the site has been changed between two sites.
        /// </summary>
        SwitchedSite,

        /// <summary>
        /// Indicates an attempt at applying customize settings.
        /// </summary>
        CustomizeSettings,

        /// <summary>
        /// Indicates the app has been started and investigation mode opened
        /// </summary>
        InvestigationModeOpened,

        /// <summary>
        /// Indicates the user changed workspace
        /// </summary>
        WorkspaceChanged,

        /// <summary>
        /// Indicates the user changed view in a workspace
        /// </summary>
        ViewChanged,

        /// <summary>
        /// Indicates a general app setting change
        /// </summary>
        ApplicationSetting
    }
}
