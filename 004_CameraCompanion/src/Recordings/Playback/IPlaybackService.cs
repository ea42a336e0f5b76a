/*
 * Defines the three playback states and the playback service contract. The contract covers a
 * selected camera, state and speed with their change events, transport and recording-navigation
 * commands, and the main clip's dimensions.
 */
using CameraCompanion.Cameras;
using CameraCompanion.Recordings.Playback.Scheduling;
using System;

namespace CameraCompanion.Recordings.Playback
{
    public enum PlaybackState
    {
        Stopped,
        Playing,
        Paused
    }

    public interface IPlaybackService
    {
        event EventHandler<EventArgs> SelectedCameraChanged;
        event EventHandler<EventArgs> CurrentStateChanged;
        event EventHandler<EventArgs> SpeedRatioChanged;
        event EventHandler<ScheduleTriggeredEventArgs> ScheduleTriggered;
        event EventHandler<SearchStatusEventArgs> SearchStatusUpdated;

        Camera SelectedCamera { get; }
        PlaybackState CurrentState { get; }
        /// <summary>
        /// SpeedRatio is the only property in the contract that has a setter.
        /// </summary>
        double SpeedRatio { get; set; }

        int GetMainVideoClipHeight();
        int GetMainVideoClipWidth();
        void SetSelectedCamera(Camera camera, DateTime? position = null);
        void Play();
        void Pause();
        void Stop();
        void NextRecording();
        void PreviousRecording();
        void JumpForward();
        void JumpBackward();
        /// <summary>
        /// Reaching the end of playback is reported into the service through a method call, not
        /// through an event.
        /// </summary>
        void NotifyPlaybackEnded();
    }
}
