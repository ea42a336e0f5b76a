using System.ComponentModel;
using Axis.UI.Mvvm;
using CameraCompanion.Media.StreamingSessions;
using CameraCompanion.Media.Video;
using CameraCompanion.Recordings.Playback;

namespace CameraCompanion.Media.Status
{
    /// <summary>
    /// The view model of the root camera status control.
    /// </summary>
    /// <remarks>
    /// The camera status control displays status messages and video
    /// if possible.
    /// </remarks>
    internal interface IPlaybackStatusControlViewModel : IViewModelBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Whether the status visibility is waiting.
        /// </summary>
        bool IsWaiting { get; }

        /// <summary>
        /// Identifier for the status visibility that is active.
        /// </summary>
        CameraStatusBase Status { get; }

        /// <summary>
        /// Whether the video is visible.
        /// </summary>
        bool IsShowingVideo { get; }

        /// <summary>
        /// Whether an error is signalled from the local streaming session used for playback.
        /// </summary>
        bool HasStreamingSessionError { get; }

        /// <summary>
        /// Start listening for status changes from the connection point.
        /// </summary>
        /// <param name="connectionPoint">The connection point to listen to.</param>
        void StartListening(PlaybackConnectionPoint connectionPoint);

        /// <summary>
        /// Stop listening for status changes from the connection point.
        /// </summary>
        void StopListening();

        /// <summary>
        /// Call this to forcefully hide any loading progress.
        /// </summary>
        void StopProgress();

        // status reporting
        void ReportSearching();
        /// <summary>
        /// Nothing was recorded for the requested time.
        /// </summary>
        void ReportNoRecording();
        /// <summary>
        /// Shows the outcome of the recording search.
        /// </summary>
        void ReportSearchResult(SchedulerResult schedulerResult);
        void ReportVideoControlStatus(ActualState videoControlState);
        void ReportNoStream();

        /// <summary>
        /// Removes any status so that plain video is shown.
        /// </summary>
        void ClearStatus();
        /// <summary>
        /// Shows the playback speed as a ratio, where 1.0 is normal speed.
        /// </summary>
        void ReportSpeedRatio(double speedRatio);
    }
}
