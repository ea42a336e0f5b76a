/*
 * Dialog view model that exposes the shared sign-in view model.
 */
using Axis.UI.Mvvm;

namespace CameraCompanion.SignIn.Private
{
    internal interface ISignInDialogViewModel : IDialogViewModelBase
    {
        ISignInViewModel SignInViewModel { get; }
    }
}
