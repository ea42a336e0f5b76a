using System.ComponentModel;
using Axis.UI.Mvvm;
using CameraCompanion.Media.StreamingSessions;
using CameraCompanion.Media.Video;

namespace CameraCompanion.Media.Status
{
    /// <summary>
    /// View model for the camera status control.
    /// </summary>
    internal interface ICameraStatusControlViewModel : IViewModelBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Whether the status is in a waiting state. 
        /// </summary>
        bool IsWaiting { get; }

        /// <summary>
        /// The status identifier.
        /// </summary>
        CameraStatusBase Status { get; }

        /// <summary>
        /// Whether video, that is not a status such as 'waiting' or 'error', is being shown.
        /// </summary>
        bool IsShowingVideo { get; }

        /// <summary>
        /// Starts listening for events that determines the status to use.
        /// </summary>
        void StartListening(LiveConnectionPoint connectionPoint);

        /// <summary>
        /// Stops listening for events.
        /// </summary>
        void StopListening();

        // status reporting
        void ReportConnecting();
        /// <summary>
        /// Streaming is not allowed for this camera.
        /// </summary>
        void ReportNoStreamingAllowed();
        void ReportCameraRemoved();
        /// <summary>
        /// The camera does not respond.
        /// </summary>
        void ReportNoContact();
        void ReportInvalidCredentials();
        /// <summary>
        /// Maps the video control's actual state onto the status that is shown.
        /// </summary>
        void ReportVideoControlStatus(ActualState videoControlState);
    }
}
