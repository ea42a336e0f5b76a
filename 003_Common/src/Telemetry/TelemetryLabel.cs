namespace Common.Telemetry
{
    using System.ComponentModel;

    /// <summary>
    /// Labels for Telemetry events.
    /// Indicates a specific aspect of your application and different from Category, because Label will track the what?
    /// </summary>
    /// <remarks>
    /// This parameter represents what action that "triggered" the click:
    /// Which config button was pressed, which window close reason was triggered.
    /// </remarks>
    public enum TelemetryLabel
    {
        /// <summary>
        /// Software program has started.
        /// Indicates a program start.
        /// </summary>
        ProgramStart,

        /// <summary>
        /// Software program has stopped.
        /// Indicates a program exit.
        /// </summary>
        ProgramExit,

        /// <summary>
        /// Share telemetry data in unit test/ uat environment.
        /// Indicates a Test event for local debug and unit test.
        /// </summary>
        Test,

        /// <summary>
        /// Command event.
        /// Indicates a user action event.
        /// </summary>
        [Description("Command event")] 
        CommandEvent,

        /// <summary>
        /// Camera information.
        /// Indicates information about a camera.
        /// </summary>
        [Description("Camera information")]
        CameraInformation,

        /// <summary>
        /// Device information.
        /// Indicates information about a device.
        /// </summary>
        [Description("Device information")]
        DeviceInformation,

        /// <summary>
        /// Number of cameras.
        /// Indicates the amount of cameras.
        /// </summary>
        [Description("Number of cameras")]
        NumberOfCameras,

        /// <summary>
        /// Number of non camera devices.
        /// Indicates the amount of non-camera devices.
        /// </summary>
        [Description("Number of non camera devices")]
        NumberOfNonCameraDevices,

        /// <summary>
        /// Non camera device information.
        /// Indicates information about non-camera devices.
        /// </summary>
        [Description("Non camera device information")]
        NonCameraDeviceInformation,

        /// <summary>
        /// Camera removed.
        /// Indicates a camera has been removed.
        /// </summary>
        CameraRemoved,

        /// <summary>
        /// Camera removed due to error.
        /// Indicates a camera has experienced an error.
        /// </summary>
        CameraError,

        /// <summary>
        /// Add devices outcome.
        /// Indicates the add devices outcome (success, error) and the size of the selected model.
        /// </summary>
        AddDevicesOutcome,

        /// <summary>
        /// Telemetry to be sent periodically.
        /// Indicates periodic telemetry.
        /// </summary>
        PeriodicTelemetry,

        /// <summary>
        /// Result of logging in to a site.
        /// Indicates the result of a site login.
        /// </summary>
        SiteLoginResult,

        /// <summary>
        /// Result of logging in to a device.
        /// Indicates the result of a device login.
        /// </summary>
        DeviceLoginResult,

        /// <summary>
        /// Telemetry associated with storage errors.
        /// Indicates any error related to storage.
        /// </summary>
        StorageError,

        /// <summary>
        /// The sub menu button of Configuration view used.
        /// Indicates that the configuration drop down submenu has been used and includes the submenu item that was chosen.
        /// </summary>
        ConfigurationViewSubmenuUsed,

        /// <summary>
        /// Signals that the site has been switched.
        /// Indicates the site has been changed between two sites.
        /// </summary>
        SwitchedSite,

        /// <summary>
        /// Signals customize settings have opened.
        /// Indicates an attempt at applying customize settings.
        /// </summary>
        CustomizeSettings,

        /// <summary>
        /// Investigation mode is opened.
        /// Indicates the app has been started and investigation mode opened
        /// </summary>
        InvestigationModeOpened,

        /// <summary>
        /// The workspace is changed.
        /// Indicates the user changed workspace
        /// </summary>
        WorkspaceChanged,

        /// <summary>
        /// The view is changed.
        /// Indicates the user changed view in a workspace
        /// </summary>
        ViewChanged,

        /// <summary>
        /// One of the major application settings is changed
        /// Indicates a general app setting change
        /// </summary>
        ApplicationSetting,
        AddedCamera,
        AddedCamerasToSite,
        AddedNonCameraDevice,
        ConfigurationCustomized,
        ConfigurationUnsuccessful,
        MenuChange,
        PeriodicPerformanceUpdate,
        ShowSequenceTriggered,
        SitesMenuSwitchCamera,
        StorageErrorEncountered,
        WorkspaceSwitched,
    }
}
