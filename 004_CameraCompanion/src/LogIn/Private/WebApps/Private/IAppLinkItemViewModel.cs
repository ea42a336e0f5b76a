/*
 * View model for one app link item, with a command that shows the app's web page.
 */
using System.ComponentModel;
using System.Windows.Input;
using Axis.UI.Mvvm;

namespace CameraCompanion.LogIn.Private.WebApps.Private
{
    internal interface IAppLinkItemViewModel : IViewModelBase, INotifyPropertyChanged
    {
        ICommand ShowAppWebPageCommand { get; }
    }
}
