/*
 * Defines the Vmd dialog view model, which exposes configuration, video and overlay child view
 * models, the configuration itself and a command that removes the selected point; the video child
 * adds a settable width and height.
 */
using System.Windows.Input;
using Axis.UI.Mvvm;

namespace CameraCompanion.Recordings.MotionDetection.Private
{
    internal interface IVmdDialogViewModel : IExtendedDialogViewModelBase
    {
        IVmdConfigControlViewModel VmdConfigControlViewModel { get; }
        IVmdVideoControlViewModel VmdVideoControlViewModel { get; }
        ICommand RemoveSelectedPointCommand { get; }
        IVmdConfiguration VmdConfiguration { get; }
        IViewModelBase OverlayControlViewModel { get; }
    }
    
    internal interface IVmdVideoControlViewModel : Media.Video.IVideoControlViewModel
    {
        double VideoHeight { get; set; }
        double VideoWidth { get; set; }
    }
}
