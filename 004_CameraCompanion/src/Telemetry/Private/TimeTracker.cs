/*
 * Measures how long the user stays in a workspace and in full-screen views, and sends each
 * duration in seconds as a user-action telemetry event. Times come from the injected time source
 * in UTC. Callers drive it by calling TrackWorkspaceSwitched on each workspace change and
 * TrackEnterFullScreen before the other full-screen calls, so that their timestamp is set. A
 * workspace stay shorter than 2 seconds is not reported, and Dispose reports the last open
 * workspace under the same WorkspaceSwitched label.
 */
using System;
using Axis.Core.DependencyInjection;
using CameraCompanion.ApplicationStartup.Services;
using CameraCompanion.ApplicationWindow.Workspace;
using Common.Telemetry;

namespace CameraCompanion.Telemetry.Private
{
    [SingleInstance]
    class TimeTracker : ITimeTracker, IAutoStartedPlugin
    {
        readonly ITimeSource timeSource;

        /// <summary>
        /// Holds the default DateTime until TrackEnterFullScreen or TrackToggleShowSequenceMode
        /// sets it; full-screen durations are measured from this value.
        /// </summary>
        DateTime previousWorkspaceTimestamp;
        DateTime previousFullscreenTimestamp;

        /// <summary>
        /// Null until the first workspace switch; while it is null, no workspace time has been
        /// measured yet.
        /// </summary>
        IWorkspace previousWorkspace;

        public TimeTracker(ITimeSource timeSource)
        {
            this.timeSource = timeSource;
        }

        public void TrackWorkspaceSwitched(IWorkspace newWorkspace)
        {
            var now = timeSource.GetUtcTime();
            var previousWorkspaceTimeSpent = now.Subtract(previousWorkspaceTimestamp);

            // The first call only records a start. A switch under 2 seconds is not reported but
            // still moves the start forward: for A for 30 s, B for 1 s, then C, A is reported with
            // 30 s, B is never reported, and C's clock starts when C opens.
            if (previousWorkspace == null || previousWorkspaceTimeSpent.TotalSeconds < 2)
            {
                previousWorkspace = newWorkspace;
                previousWorkspaceTimestamp = now;
                return;
            }

            // The event describes the workspace being left, not newWorkspace.
            var trackData = CreateTrackData(previousWorkspaceTimeSpent).AddPreviousWorkspace(previousWorkspace.TrackName);
            Track.Event(TelemetryCategory.UserActions, TelemetryLabel.WorkspaceSwitched, trackData);

            previousWorkspaceTimestamp = now;
            previousWorkspace = newWorkspace;
        }

        public void TrackEnterFullScreen()
        {
            previousFullscreenTimestamp = timeSource.GetUtcTime();
        }

        public void TrackToggleShowSequenceMode(string previousView)
        {
            var now = timeSource.GetUtcTime();
            // Measures from the last full-screen entry or sequence toggle, then restarts the timer
            // so each toggle gets its own span.
            var trackData = CreateTrackData(now.Subtract(previousFullscreenTimestamp)).AddView(previousView);
            Track.Event(TelemetryCategory.UserActions, TelemetryLabel.ShowSequenceTriggered, trackData);
            previousFullscreenTimestamp = now;
        }

        /// <summary>
        /// Reports the time spent in the full-screen view that was left. The timestamp is not reset
        /// here.
        /// </summary>
        public void TrackExitFullScreen(string previousView)
        {
            var trackData = CreateTrackData(timeSource.GetUtcTime().Subtract(previousFullscreenTimestamp)).AddView(previousView);
            Track.Event(TelemetryCategory.UserActions, TelemetryLabel.ViewChanged, trackData);
        }

        public void Dispose()
        {
            // Closing the app reports the final workspace's time, using the same 2-second
            // threshold.
            TrackWorkspaceClosed();
        }

        public void Start()
        {
        }

        void TrackWorkspaceClosed()
        {
            var now = timeSource.GetUtcTime();
            if (previousWorkspace == null)
            {
                return;
            }
            var previousWorkspaceTimeSpent = now.Subtract(previousWorkspaceTimestamp);
            if (previousWorkspaceTimeSpent.TotalSeconds < 2 || previousWorkspace == null)
            {
                return;
            }
            var trackData = CreateTrackData(previousWorkspaceTimeSpent).AddPreviousWorkspace(previousWorkspace?.TrackName);
            Track.Event(TelemetryCategory.UserActions, TelemetryLabel.WorkspaceSwitched, trackData);
        }

        static TrackData CreateTrackData(TimeSpan timeSpent)
        {
            return TrackData.Create()
                    .AddTimeSpent(timeSpent);
        }
    }
}
