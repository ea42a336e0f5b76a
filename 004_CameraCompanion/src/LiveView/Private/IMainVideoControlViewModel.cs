/*
 * Describes the main live video view model. It joins the video control, snapshot subscriber and
 * snapshot visualizer contracts with video stretching, split state, mechanical and digital PTZ,
 * hardware decoding, dewarp and view mode settings. The three PTZ actions are exposed as plain
 * ICommand instances next to a read-only HasPtzSupport flag.
 */
using System.ComponentModel;
using System.Windows.Input;
using Telvonex.Dewarp;
using Axis.UI.Mvvm;
using CameraCompanion.Media.Snapshot;
using CameraCompanion.Media.Snapshot.Result;
using CameraCompanion.Media.Video;
using CameraCompanion.Media.ViewModes;

namespace CameraCompanion.LiveView.Private
{
    /// <summary>
    /// Through ISnapshotSubscriber and ISnapshotVisualizerViewModel, this view model also exposes
    /// SnapshotCompleted(path) and ShowSnapshotTakenIndication(path).
    /// </summary>
    internal interface IMainVideoControlViewModel : IVideoControlViewModel,
                                                    IViewModelBase, 
                                                    INotifyPropertyChanged, 
                                                    ISnapshotSubscriber,
                                                    ISnapshotVisualizerViewModel
    {
        bool IsStretchingVideo { get; set; }

        bool IsInSplit { get; }

        bool HasPtzSupport { get; }

        ICommand PtzCenterOnPointCommand { get; }

        ICommand PtzZoomCommand { get; }

        ICommand PtzPanTiltCommand { get; }

        bool IsUsingMechanicalPtz { get; set; }

        bool IsUsingDigitalPtz { get; }

        /// <summary>
        /// Where to save snapshots (initialized to user's path)
        /// </summary>
        string SaveSnapshotToPath { get; set; }

        bool IsHardwareDecodingEnabled { get; }

        uint AdapterId { get; }

        bool IsDewarpEffectSupported { get; }

        TiltOrientation TiltOrientation { get; set; }

        bool DisableDewarpKeyboardCapturing { get; }

        IViewModeCollectionViewModel ViewModeCollectionViewModel { get; }

        /// <summary>
        /// Takes its destination path as an argument, separate from the SaveSnapshotToPath
        /// property.
        /// </summary>
        void TakeSnapshot(string path);
    }
}
