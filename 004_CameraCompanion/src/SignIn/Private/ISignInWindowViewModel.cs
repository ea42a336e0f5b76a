/*
 * Window view model that exposes the shared sign-in view model.
 */
using Axis.UI.Mvvm;

namespace CameraCompanion.SignIn.Private
{
    internal interface ISignInWindowViewModel : IWindowViewModelBase
    {
        ISignInViewModel SignInViewModel { get; }
    }
}
