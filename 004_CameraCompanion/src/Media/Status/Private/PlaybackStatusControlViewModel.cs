using Axis.Core.Contracts;
using Axis.Core.Logging;
using CameraCompanion.Media.StreamingSessions;
using CameraCompanion.Media.Video;
using CameraCompanion.Properties;
using CameraCompanion.Recordings.Playback;

namespace CameraCompanion.Media.Status.Private
{
    /// <summary>
    /// Status shown over a playback video: search progress, search outcome, the video control's
    /// state and the playback speed. Only the main playback view shows the speed; thumbnails
    /// leave it out.
    /// </summary>
    internal class PlaybackStatusControlViewModel : StatusControlViewModelBase, IPlaybackStatusControlViewModel
    {
        private readonly ILog log = Log.Create();
        private readonly object syncRoot = new object();
        private readonly IStreamingSessionService streamingSessionService;
        private readonly bool isThumbnail;
        private PlaybackConnectionPoint currentConnectionPoint;

        public PlaybackStatusControlViewModel(bool isThumbnail, IStreamingSessionService streamingSessionService)
        {
            Parameter.RequiresNotNull(streamingSessionService, "streamingSessionService");

            this.isThumbnail = isThumbnail;
            this.streamingSessionService = streamingSessionService;
            Status = new EmptyStatus();
        }

        public bool IsShowingVideo
        {
            get { return Get<bool>(); }
            private set { Set(value); }
        }

        public bool HasStreamingSessionError
        {
            get { return Get<bool>(); }
            private set { Set(value); }
        }

        public void StartListening(PlaybackConnectionPoint connectionPoint)
        {
            StopListening();

            lock (syncRoot)
            {
                currentConnectionPoint = connectionPoint;
            }

            streamingSessionService.SessionErrorOccurred += HandleStreamingErrorOccurred;
        }

        public void StopListening()
        {
            streamingSessionService.SessionErrorOccurred -= HandleStreamingErrorOccurred;

            lock (syncRoot)
            {
                currentConnectionPoint = null;
            }

            HasStreamingSessionError = false;
        }

        public void StopProgress()
        {
            IsWaiting = false;
            IsShowingVideo = GetIsShowingVideo();
        }

        public void ReportSearching()
        {
            SetStatus(new EmptyStatus(), true);
        }

        public void ReportNoRecording()
        {
            SetStatus(new NoRecordingAvailableStatus(), false);
        }

        public void ReportSearchResult(SchedulerResult schedulerResult)
        {
            log.Info("Search result: {0}", schedulerResult);

            switch (schedulerResult)
            {
                case SchedulerResult.None:
                case SchedulerResult.RecordingsFound:
                case SchedulerResult.Canceled:
                    SetStatus(new EmptyStatus(), false);
                    break;
                case SchedulerResult.NoRecordingsFound:
                case SchedulerResult.Incapable:
                    SetStatus(new NoRecordingAvailableStatus(), false);
                    break;
                case SchedulerResult.NoContact:
                    SetStatus(new NoContactStatus(), false);
                    break;
                case SchedulerResult.InvalidCredentials:
                    SetStatus(new InvalidCredentialsStatus(), false);
                    break;
                case SchedulerResult.UntrustedCertificate:
                    SetStatus(new UntrustedCertificateStatus(), false);
                    break;
                case SchedulerResult.VapixError:
                    SetStatus(new TextStatus(Resources.VideoStatus_StreamingError), false);
                    break;
                default:
                    Asserter.Fail("Unknown search result: " + schedulerResult);
                    break;
            }
        }

        public void ReportVideoControlStatus(ActualState videoControlState)
        {
            switch (videoControlState)
            {
                case ActualState.Connecting:
                case ActualState.NotReady:
                    SetStatus(new EmptyStatus(), true);
                    break;
                case ActualState.Paused:
                    SetStatus(new PausedStatus(), false);
                    break;
                case ActualState.None:
                case ActualState.Stopped:
                case ActualState.Playing:
                case ActualState.MediaEnded:
                case ActualState.NoAudioHardware:
                    SetStatus(new EmptyStatus(), false);
                    break;
                case ActualState.NoContact:
                    SetStatus(new NoContactStatus(), false);
                    break;
                case ActualState.ConnectionError:
                    SetStatus(HasStreamingSessionError ? new TextStatus(Resources.VideoStatus_StreamingError) : new TextStatus(Resources.VideoStatus_InternalConnectionError), false);
                    break;
                case ActualState.DecoderError:
                    SetStatus(new TextStatus(Resources.VideoStatus_DecoderError), false);
                    break;
                case ActualState.RenderingError:
                    SetStatus(new TextStatus(Resources.VideoStatus_RenderingError), false);
                    break;
                case ActualState.MediaComponentError:
                    SetStatus(new TextStatus(Resources.VideoStatus_MediaComponentsError), false);
                    break;
                default:
                    Asserter.Fail("Unknown status: " + videoControlState);
                    break;
            }
        }

        public void ReportNoStream()
        {
            SetStatus(new RecordingAvailableNoStreamingAllowedStatus(), false);
        }

        public void ClearStatus()
        {
            SetStatus(new EmptyStatus(), false);
        }

        public void ReportSpeedRatio(double speedRatio)
        {
            // Normal speed needs no overlay.
            if (isThumbnail || speedRatio == 1.0)
            {
                if (Status is PlaybackSpeedStatus)
                {
                    ClearStatus();
                }

                return;
            }

            SetStatus(new PlaybackSpeedStatus(speedRatio), false);
        }

        private void SetStatus(CameraStatusBase status, bool isWaiting)
        {
            Status = status;
            IsWaiting = isWaiting;
            // Must run after Status and IsWaiting are set, since it reads both.
            IsShowingVideo = GetIsShowingVideo();
        }

        private void HandleStreamingErrorOccurred(object sender, StreamingSessionErrorEventArgs e)
        {
            lock (syncRoot)
            {
                // Events from other connection points on the same shared service are ignored.
                if (e.ConnectionPoint != currentConnectionPoint)
                {
                    return;
                }
            }

            log.Debug("Streaming error occurred: {0}", e.Error);
            HasStreamingSessionError = e.Error != StreamingSessionError.NoError;
        }

        private bool GetIsShowingVideo()
        {
            return Status != null &&
                   !(Status is NoRecordingAvailableStatus) &&
                   !(Status is RecordingAvailableNoStreamingAllowedStatus) &&
                   !(Status is TextStatus) &&
                   !(Status is InvalidCredentialsStatus) &&
                   !(Status is NoContactStatus) &&
                   !(Status is UntrustedCertificateStatus) &&
                   !IsWaiting;
        }
    }
}
