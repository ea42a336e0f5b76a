/*
 * Declares a dialog view model that hosts the sign-in view model.
 */
using Axis.UI.Mvvm;

namespace CameraCompanion.SignIn.SolmeBex.Private {
    internal interface ISignInDialogViewModel : IDialogViewModelBase {
        ISignInViewModel SignInViewModel { get; }
    }
}
