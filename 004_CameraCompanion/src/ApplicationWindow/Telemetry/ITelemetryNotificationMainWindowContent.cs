namespace CameraCompanion.ApplicationWindow.Telemetry
{
    /// <summary>
    /// Main window page that shows the telemetry notice once and then moves on.
    /// </summary>
    internal interface ITelemetryNotificationMainWindowContent : IMainWindowContent
    {
    }
}
