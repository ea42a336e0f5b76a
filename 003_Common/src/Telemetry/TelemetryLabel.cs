namespace Common.Telemetry
{
    using System.ComponentModel;

    /// <summary>
    /// Labels for Telemetry events.
    /// </summary>
    public enum TelemetryLabel
    {
        /// <summary>
        /// Software program has started.
        /// </summary>
        ProgramStart,

        /// <summary>
        /// Software program has stopped.
        /// </summary>
        ProgramExit,

        /// <summary>
        /// Share telemetry data in unit test/ uat environment.
        /// </summary>
        Test,

        /// <summary>
        /// Command event.
        /// </summary>
        [Description("Command event")] 
        CommandEvent,

        /// <summary>
        /// Camera information.
        /// </summary>
        [Description("Camera information")]
        CameraInformation,

        /// <summary>
        /// Device information.
        /// </summary>
        [Description("Device information")]
        DeviceInformation,

        /// <summary>
        /// Number of cameras.
        /// </summary>
        [Description("Number of cameras")]
        NumberOfCameras,

        /// <summary>
        /// Number of non camera devices.
        /// </summary>
        [Description("Number of non camera devices")]
        NumberOfNonCameraDevices,

        /// <summary>
        /// Non camera device information.
        /// </summary>
        [Description("Non camera device information")]
        NonCameraDeviceInformation,

        /// <summary>
        /// Camera removed.
        /// </summary>
        CameraRemoved,

        /// <summary>
        /// Camera removed due to error.
        /// </summary>
        CameraError,

        /// <summary>
        /// Add devices outcome.
        /// </summary>
        AddDevicesOutcome,

        /// <summary>
        /// Telemetry to be sent periodically.
        /// </summary>
        PeriodicTelemetry,

        /// <summary>
        /// Result of logging in to a site.
        /// </summary>
        SiteLoginResult,

        /// <summary>
        /// Result of logging in to a device.
        /// </summary>
        DeviceLoginResult,

        /// <summary>
        /// Telemetry associated with storage errors.
        /// </summary>
        StorageError,

        /// <summary>
        /// The sub menu button of Configuration view used.
        /// </summary>
        ConfigurationViewSubmenuUsed,

        /// <summary>
        /// Signals that the site has been switched.
        /// </summary>
        SwitchedSite,

        /// <summary>
        /// Signals customize settings have opened.
        /// </summary>
        CustomizeSettings,

        /// <summary>
        /// Investigation mode is opened.
        /// </summary>
        InvestigationModeOpened,

        /// <summary>
        /// The workspace is changed.
        /// </summary>
        WorkspaceChanged,

        /// <summary>
        /// The view is changed.
        /// </summary>
        ViewChanged,

        /// <summary>
        /// One of the major application settings is changed
        /// </summary>
        ApplicationSetting
    }
}
