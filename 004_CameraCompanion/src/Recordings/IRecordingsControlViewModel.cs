/*
 * A SingleInstance recordings workspace that is also a help source and a tracked item. It exposes
 * the selected camera name, a command that saves the selection control height, and visibilities
 * for play, pause, fast forward and slow motion.
 */
using System.Windows;
using System.Windows.Input;
using Axis.Core.DependencyInjection;
using CameraCompanion.ApplicationWindow.Workspace;
using Common.Help;
using Common.Telemetry;

namespace CameraCompanion.Recordings
{
    [SingleInstance]
    internal interface IRecordingsControlViewModel : IWorkspace, IHelpSource, ITrackedItem
    {
        ICommand SaveSelectionControlHeightCommand { get; }
        string SelectedCameraName { get; }
        Visibility FastForwardVisibility { get; }
        Visibility SlowMotionVisibility { get; }
        Visibility PlayVisibility { get; }
        Visibility PauseVisibility { get; }
    }
}
