/*
 * Extended dialog view-model that composes a config control and a video control view-model and
 * also exposes configuration, overlay and point-removal members directly.
 */
using Axis.UI.Mvvm;

namespace CameraCompanion.Recordings.MotionDetection.Private.Dialog
{
    internal interface IVmdDialogViewModel : IExtendedDialogViewModelBase
    {
        IVmdConfigControlViewModel VmdConfigControlViewModel { get; }

        IVmdVideoControlViewModel VmdVideoControlViewModel { get; }

        System.Windows.Input.ICommand RemoveSelectedPointCommand { get; }

        IVmdConfiguration VmdConfiguration { get; }

        IViewModelBase OverlayControlViewModel { get; }
    }
}
