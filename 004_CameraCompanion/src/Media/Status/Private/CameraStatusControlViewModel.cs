/*
 * Turns camera, video-control and streaming-session reports into one Status object, plus the
 * IsWaiting and IsShowingVideo flags that go with it. StartListening subscribes to the streaming
 * service's ClientConnected and SessionErrorOccurred events for one connection point. The handlers
 * record, under syncRoot, whether that point connected and the last error it reported. When the
 * video control later reports ConnectionError, GetConnectionErrorStatus reads that recorded state
 * to pick a specific error status. Each Report method sets Status and IsWaiting before recomputing
 * IsShowingVideo, because the flag is derived from both.
 */
using Axis.Core.Contracts;
using Axis.Core.Logging;
using CameraCompanion.Media.StreamingSessions;
using CameraCompanion.Media.Video;
using CameraCompanion.Properties;

namespace CameraCompanion.Media.Status.Private
{
    internal class CameraStatusControlViewModel : StatusControlViewModelBase, ICameraStatusControlViewModel
    {
        private readonly ILog log = Log.Create();
        /// <summary>
        /// Guards currentConnectionPoint, isConnectedToStreamingSession and streamingSessionError,
        /// which the event handlers write and GetConnectionErrorStatus reads.
        /// </summary>
        private readonly object syncRoot = new object();

        private readonly IStreamingSessionService streamingSessionService;
   
        /// <summary>
        /// Becomes true once ClientConnected fires for the current connection point, and decides
        /// whether a ConnectionError is read as a session error or as an internal one.
        /// </summary>
        private bool isConnectedToStreamingSession;
        /// <summary>
        /// Last error the session reported for the current connection point, reset to NoError by
        /// StopListening.
        /// </summary>
        private StreamingSessionError streamingSessionError;
        private LiveConnectionPoint currentConnectionPoint;

        /// <summary>
        /// While true, the next unknown connection error is absorbed as waiting rather than shown.
        /// The Paused, None, Stopped and Playing states set it back to true, so a single unknown
        /// error after a good state only keeps the spinner.
        /// </summary>
        private bool firstConnectionErrorReport = true;

        public CameraStatusControlViewModel(IStreamingSessionService streamingSessionService)
        {
            Parameter.RequiresNotNull(streamingSessionService, "streamingSessionService");

            this.streamingSessionService = streamingSessionService;
        }

        public bool IsShowingVideo
        {
            get { return Get<bool>("IsShowingVideo"); }
            private set { Set(value, "IsShowingVideo"); }
        }

        /// <summary>
        /// Moves the subscriptions to a new connection point. When a point is already set, the
        /// handlers are detached first so they are not attached twice. Events for any other point
        /// are then ignored by the handlers.
        /// </summary>
        public void StartListening(LiveConnectionPoint connectionPoint)
        {
            if (currentConnectionPoint != null)
            {
                streamingSessionService.ClientConnected -= HandleStreamingClientConnected;
                streamingSessionService.SessionErrorOccurred -= HandleStreamingErrorOccurred;
            }

            lock (syncRoot)
            {
                currentConnectionPoint = connectionPoint;
            }

            streamingSessionService.ClientConnected += HandleStreamingClientConnected;
            streamingSessionService.SessionErrorOccurred += HandleStreamingErrorOccurred;
        }

        /// <summary>
        /// Clears the recorded session state, so a later ConnectionError with no fresh
        /// ClientConnected event maps to the internal connection error text.
        /// </summary>
        public void StopListening()
        {
            streamingSessionService.ClientConnected -= HandleStreamingClientConnected;
            streamingSessionService.SessionErrorOccurred -= HandleStreamingErrorOccurred;

            lock (syncRoot)
            {
                currentConnectionPoint = null;
                isConnectedToStreamingSession = false;
                streamingSessionError = StreamingSessionError.NoError;
            }
        }

        public void ReportConnecting()
        {
            Status = new EmptyStatus();
            IsWaiting = true;
            // Always false here, because IsWaiting was just set to true.
            IsShowingVideo = GetIsShowingVideo();
        }

        public void ReportCameraRemoved()
        {
            log.Info("Camera has been removed");

            Status = new TextStatus(Resources.VideoStatus_CameraRemoved);
            IsWaiting = false;
            IsShowingVideo = GetIsShowingVideo();
        }

        public void ReportNoContact()
        {
            log.Info("Camera has no contact");

            Status = new NoContactStatus();
            IsWaiting = false;
            IsShowingVideo = GetIsShowingVideo();
        }

        public void ReportInvalidCredentials()
        {
            log.Info("Camera has invalid credentials");

            Status = new InvalidCredentialsStatus();
            IsWaiting = false;
            IsShowingVideo = GetIsShowingVideo();
        }

        /// <summary>
        /// IsWaiting is cleared first, so it ends up true only for Connecting, NotReady and
        /// MediaEnded, or for the first unknown connection error, which sets it again inside
        /// HandleUnknownConnectionErrorStatus.
        /// </summary>
        public void ReportVideoControlStatus(ActualState videoControlState)
        {
            IsWaiting = false;
            log.Info("Video control status: {0}", videoControlState);

            switch (videoControlState)
            {
                case ActualState.Connecting:
                case ActualState.NotReady:
                case ActualState.MediaEnded:
                    Status = new EmptyStatus();
                    IsWaiting = true;
                    break;
                case ActualState.Paused:
                    Status = new PausedStatus();
                    firstConnectionErrorReport = true;
                    break;
                case ActualState.None:
                case ActualState.Stopped:
                case ActualState.Playing:
                    Status = new EmptyStatus();
                    firstConnectionErrorReport = true;
                    break;
                case ActualState.NoContact:
                    Status = new NoContactStatus();
                    break;
                case ActualState.ConnectionError:
                    Status = GetConnectionErrorStatus();
                    break;
                case ActualState.DecoderError:
                    Status = new TextStatus(Resources.VideoStatus_DecoderError);
                    break;
                case ActualState.RenderingError:
                    Status = new TextStatus(Resources.VideoStatus_RenderingError);
                    break;
                case ActualState.MediaComponentError:
                    Status = new TextStatus(Resources.VideoStatus_MediaComponentsError);
                    break;
                case ActualState.NoAudioHardware:
                    Status = new EmptyStatus();
                    break;
                default:
                    Asserter.Fail("Unknown status: " + videoControlState);
                    break;
            }

            IsShowingVideo = GetIsShowingVideo();
        }

        public void ReportNoStreamingAllowed()
        {
            IsWaiting = false;
            Status = new NoStreamingAllowedStatus();
        }

        /// <summary>
        /// Maps the recorded session state to a status. Without a prior ClientConnected event the
        /// result is an internal connection error text. For example, when connected with
        /// UnauthorizedAccess, the result is InvalidCredentialsStatus.
        /// </summary>
        private CameraStatusBase GetConnectionErrorStatus()
        {
            lock (syncRoot)
            {
                if (isConnectedToStreamingSession)
                {
                    switch (streamingSessionError)
                    {
                        case StreamingSessionError.NoContact:
                            log.Info("Setting status to no contact");
                            return new NoContactStatus();
                        case StreamingSessionError.UntrustedCertificate:
                            log.Info("Setting status to untrusted certificate");
                            return new UntrustedCertificateStatus();
                        case StreamingSessionError.UnauthorizedAccess:
                            log.Info("Setting status to invalid credentials");
                            return new InvalidCredentialsStatus();                            
                        // A connected session with no specific error is handled like an unknown
                        // failure.
                        case StreamingSessionError.NoError:
                        case StreamingSessionError.Unknown:
                            return HandleUnknownConnectionErrorStatus();
                        default:
                            throw Asserter.FailException("Unexpected error: " + streamingSessionError);
                    }
                }
                else
                {
                    log.Info("Setting status to internal connection error");
                    return new TextStatus(Resources.VideoStatus_InternalConnectionError);
                }
            }
        }

        /// <summary>
        /// Runs inside the syncRoot lock. The first unknown error returns the current Status
        /// unchanged and sets IsWaiting, which makes IsShowingVideo false once the caller
        /// recomputes it. A second unknown error in a row, with no good state in between, shows the
        /// streaming error text instead.
        /// </summary>
        private CameraStatusBase HandleUnknownConnectionErrorStatus()
        {
            if (firstConnectionErrorReport)
            {
                firstConnectionErrorReport = false;
                IsWaiting = true;
                return Status;
            }
            else
            {
                log.Info("Setting status to streaming error");
                return new TextStatus(Resources.VideoStatus_StreamingError);
            }
        }

        private void HandleStreamingClientConnected(object sender, StreamingClientConnectedEventArgs e)
        {
            lock (syncRoot)
            {
                // Only events for the connection point passed to StartListening are recorded.
                if (e.ConnectionPoint == currentConnectionPoint)
                {
                    log.Debug("Internal streaming connection established.");
                    isConnectedToStreamingSession = true;
                }
            }
        }

        private void HandleStreamingErrorOccurred(object sender, StreamingSessionErrorEventArgs e)
        {
            lock (syncRoot)
            {
                if (e.ConnectionPoint == currentConnectionPoint)
                {
                    log.Debug("Streaming error occurred: {0}", e.Error);
                    streamingSessionError = e.Error;
                }
            }
        }

        /// <summary>
        /// True only when a status exists, it is none of the listed error or blocked types, and
        /// nothing is waiting. EmptyStatus or PausedStatus with IsWaiting false therefore yields
        /// true.
        /// </summary>
        private bool GetIsShowingVideo()
        {
            return (Status != null &&
                   !(Status is NoRecordingAvailableStatus) &&
                   !(Status is  RecordingAvailableNoStreamingAllowedStatus) &&
                   !(Status is TextStatus) &&
                   !(Status is InvalidCredentialsStatus) &&
                   !(Status is NoContactStatus) &&
                   !(Status is UntrustedCertificateStatus) &&
                   !IsWaiting);
        }
    }
}
