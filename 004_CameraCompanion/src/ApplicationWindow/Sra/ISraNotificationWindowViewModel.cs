using System.Windows.Input;
using Axis.UI.Mvvm;

namespace CameraCompanion.ApplicationWindow.Sra
{
    internal interface ISraNotificationWindowViewModel : IViewModelBase
    {
        ICommand OpenWebpageCommand { get; }
    }
}
