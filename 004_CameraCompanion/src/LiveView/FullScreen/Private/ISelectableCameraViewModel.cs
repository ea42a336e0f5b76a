using System.Windows.Input;
using Axis.UI.Mvvm;

namespace CameraCompanion.LiveView.FullScreen.Private
{
    /// <summary>
    /// The members of SelectableCameraViewModel that its callers use.
    /// </summary>
    internal interface ISelectableCameraViewModel : ISelectable
    {
        string CameraName { get; }

        ICommand SelectCameraCommand { get; }

        Cameras.Camera Camera { get; }
    }
}
