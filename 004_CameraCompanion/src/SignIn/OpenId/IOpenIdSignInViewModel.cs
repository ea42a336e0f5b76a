/*
 * Window view model contract for OpenID sign-in, exposing a page-loaded flag and a redirect
 * command, with change notification.
 */
using System.ComponentModel;
using System.Windows.Input;
using Axis.UI.Mvvm;

namespace CameraCompanion.SignIn.OpenId
{
    public interface IOpenIdSignInViewModel : IWindowViewModelBase, INotifyPropertyChanged
    {
        bool IsLogInPageLoaded { get; }
        ICommand RedirectCommand { get; }
    }
}
