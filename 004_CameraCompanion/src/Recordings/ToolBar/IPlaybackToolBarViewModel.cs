/*
 * Describes the playback toolbar: commands for play/pause, next and previous recording and jumping
 * forward or back, a playing flag, and a settable speed ratio with a default.
 */
using System.Windows.Input;
using Axis.UI.Mvvm;

namespace CameraCompanion.Recordings.ToolBar;

internal interface IPlaybackToolBarViewModel : IViewModelBase
{
    bool IsPlaying { get; }

    int DefaultSpeedRatio { get; }

    ICommand PlayPauseCommand { get; }

    ICommand NextRecordingCommand { get; }

    ICommand PreviousRecordingCommand { get; }

    ICommand JumpForwardCommand { get; }

    ICommand JumpBackwardCommand { get; }

    int SpeedRatio { get; set; }
}
