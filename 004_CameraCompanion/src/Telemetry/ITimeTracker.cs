/*
 * Internal telemetry contract notified on workspace switches, full-screen changes and
 * sequence-mode toggles; full-screen exits and sequence-mode toggles pass the previous view's
 * name.
 */
using CameraCompanion.ApplicationWindow.Workspace;

namespace CameraCompanion.Telemetry
{
    internal interface ITimeTracker
    {
        void TrackWorkspaceSwitched(IWorkspace newWorkspace);

        void TrackEnterFullScreen();
        void TrackExitFullScreen(string previousView);

        void TrackToggleShowSequenceMode(string previousView);
    }
}
