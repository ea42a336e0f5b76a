/*
 * Declares a window view model that hosts the sign-in view model.
 */
using Axis.UI.Mvvm;

namespace CameraCompanion.SignIn.SolmeBex.Private {
    internal interface ISignInWindowViewModel : IWindowViewModelBase {
        ISignInViewModel SignInViewModel { get; }
    }
}
