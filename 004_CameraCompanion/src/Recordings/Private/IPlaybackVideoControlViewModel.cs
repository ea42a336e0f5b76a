/*
 * View model for the playback video element. It carries the connection URL, requested and actual
 * state, position, speed, volume, quality mode, and dewarp and tilt settings. It raises events
 * when the position changes, when playback ends and when the control unloads.
 */
using AxisVideoElementLib;
using Telvonex.Dewarp;
using Axis.UI.Mvvm;
using CameraCompanion.Cameras;
using CameraCompanion.Media.Video;
using CameraCompanion.Recordings.Playback.Scheduling;
using System;

namespace CameraCompanion.Recordings.Private
{
    internal interface IPlaybackVideoControlViewModel : IViewModelBase
    {
        event EventHandler<EventArgs> PositionChanged;
        event EventHandler<EventArgs> PlaybackEnded;
        event EventHandler<EventArgs> Unloaded;

        Camera Camera { get; }
        ActualState ActualState { get; set; }
        Uri ConnectionUrl { get; set; }
        bool IsStreamError { get; set; }
        TimeSpan Position { get; }
        /// <summary>
        /// Position is a TimeSpan, while AbsolutePosition is a DateTime; both are read-only here.
        /// </summary>
        DateTime AbsolutePosition { get;  }
        RequestedState RequestedState { get; set; }
        double SpeedRatio { get; set; }
        int Volume { get; set; }
        bool HasAudio { get; set; }
        H264QualityMode QualityMode { get; set; }
        bool IsDewarpEffectSupported { get; }
        DewarpData DewarpData { get; }
        TiltOrientation TiltOrientation { get; set; }
        bool ReuseControl { get; set; }
        bool DisableDewarpKeyboardCapturing { get; }

        /// <summary>
        /// Nullable, so callers must handle the case where no time since the last frame is
        /// available.
        /// </summary>
        TimeSpan? TimeSinceLastFrame { get; }

        bool IsPlayingRecording(RecordingClip otherRecordingClip);
        /// <summary>
        /// Changes clip and position in one call, whereas ChangePosition takes only a position.
        /// </summary>
        void ChangeRecordingClip(RecordingClip newRecordingClip, TimeSpan newPosition);
        void ChangePosition(TimeSpan newPosition);
    }
}
