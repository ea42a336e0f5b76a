namespace CameraCompanion.ApplicationWindow.Telemetry
{
    /// <summary>
    /// Main window page that gives the one-time telemetry notice.
    /// </summary>
    internal interface ITelemetryNotificationMainWindowContent : IMainWindowContent
    {
    }
}
