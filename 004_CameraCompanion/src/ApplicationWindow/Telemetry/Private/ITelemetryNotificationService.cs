namespace CameraCompanion.ApplicationWindow.Telemetry.Private
{
    /// <summary>
    /// Whether the one-time telemetry notice was shown to this user.
    /// </summary>
    internal interface ITelemetryNotificationService
    {
        bool HasShown { get; set; }
    }
}
