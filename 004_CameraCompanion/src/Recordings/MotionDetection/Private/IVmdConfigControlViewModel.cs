/*
 * View-model for editing a motion detection configuration, exposing its overlay view-model and a
 * command to remove the selected point.
 */
using Axis.UI.Mvvm;
using System.ComponentModel;
using System.Windows.Input;

namespace CameraCompanion.Recordings.MotionDetection.Private
{
    internal interface IVmdConfigControlViewModel : IViewModelBase, INotifyPropertyChanged
    {
        IViewModelBase OverlayControlViewModel { get; }
        IVmdConfiguration VmdConfiguration { get; }
        ICommand RemoveSelectedPointCommand { get; }
    }
}
