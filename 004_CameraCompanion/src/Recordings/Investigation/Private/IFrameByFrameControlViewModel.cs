/*
 * Contract for the frame-by-frame viewer. It steps through frames by Position up to
 * LastFramePosition and shows upper and lower thumbnail strips beside the current FrameItem. It
 * tracks transcoding progress and errors, with a retry command, and carries dewarp, digital PTZ
 * and tilt settings.
 */
using Telvonex.Dewarp;
using Axis.UI.Mvvm;
using CameraCompanion.Media.Snapshot.Result;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;

namespace CameraCompanion.Recordings.Investigation.Private
{
    internal interface IFrameByFrameControlViewModel : ISnapshotVisualizerViewModel, IViewModelBase, INotifyPropertyChanged
    {
        ICommand NextFrameCommand { get; }
        ICommand PreviousFrameCommand { get; }
        RelayCommandAsync SaveSnapshotCommand { get; }
        ICommand RetryCommand { get; }
        ICommand CloseCommand { get; }
        /// <summary>
        /// Raised by CloseCommand; the dialog closes on it.
        /// </summary>
        event System.EventHandler Closed;
        ObservableCollection<IFrameItemViewModel> UpperThumbnails { get; }
        ObservableCollection<IFrameItemViewModel> LowerThumbnails { get; }
        int Position { get; set; }
        int LastFramePosition { get; }
        IFrameItemViewModel FrameItem { get; set; }
        /// <summary>
        /// IsTranscodingFrames, HasTranscodingError and ProgressValue are settable, so the
        /// transcoding work can drive them from outside the view-model.
        /// </summary>
        bool IsTranscodingFrames { get; set; }
        bool HasTranscodingError { get; set; }
        double ProgressValue { get; set; }
        bool IsDewarpEffectSupported { get; }
        DewarpData DewarpData { get; set; }
        bool IsUsingDigitalPtz { get; }
        TiltOrientation TiltOrientation { get; set; }
        bool DisableDewarpKeyboardCapturing { get; }
    }
}
