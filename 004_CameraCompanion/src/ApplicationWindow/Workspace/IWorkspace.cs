using Common.Telemetry;

namespace CameraCompanion.ApplicationWindow.Workspace
{
    /// <summary>
    /// One of the pages the workspace container switches between (live view, recordings,
    /// configuration); its track name is what telemetry reports for time spent in it.
    /// </summary>
    internal interface IWorkspace : ITrackedItem
    {
    }
}
