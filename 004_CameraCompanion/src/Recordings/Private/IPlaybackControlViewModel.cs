/*
 * Shared playback view model shape: the camera, an optional absolute position, child status and
 * video view models, and whether audio is present.
 */
using Axis.UI.Mvvm;
using CameraCompanion.Cameras;
using CameraCompanion.Media.Status;
using System;

namespace CameraCompanion.Recordings.Private
{
    internal interface IPlaybackControlViewModel : IViewModelBase
    {
        Camera Camera { get; }
        DateTime? AbsolutePosition { get; }

        IPlaybackStatusControlViewModel StatusControlViewModel { get; }
        IPlaybackVideoControlViewModel PlaybackVideoControlViewModel { get; }

        bool HasAudio { get; }
    }
}
