/*
 * Immutable bundle of what a playback video control needs: the status view model, the camera, the
 * clip to play and a thumbnail flag.
 */
using CameraCompanion.Cameras;
using CameraCompanion.Media.Status;
using CameraCompanion.Recordings.Playback.Scheduling;
using Axis.Core.Contracts;

namespace CameraCompanion.Recordings.Private
{
    internal class PlaybackVideoParameters
    {
        /// <summary>
        /// The three references are checked against null through Parameter.RequiresNotNull, while
        /// the flag needs no check. The private setters fix every value once construction has
        /// finished.
        /// </summary>
        public PlaybackVideoParameters(IPlaybackStatusControlViewModel statusControlViewModel, Camera camera, RecordingClip recordingClip, bool isThumbnail)
        {
            Parameter.RequiresNotNull(statusControlViewModel, "statusControlViewModel");
            Parameter.RequiresNotNull(camera, "camera");
            Parameter.RequiresNotNull(recordingClip, "recordingClip");

            StatusControlViewModel = statusControlViewModel;
            Camera = camera;
            RecordingClip = recordingClip;
            IsThumbnail = isThumbnail;
        }

        public IPlaybackStatusControlViewModel StatusControlViewModel { get; private set; }
        public Camera Camera { get; private set; }
        public RecordingClip RecordingClip { get; private set; }
        public bool IsThumbnail { get; private set; }
    }
}
