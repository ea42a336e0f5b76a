/*
 * Declares the user account dialog: a sign-out command, progress and account visibility, and the
 * email and name it shows, with a separate visibility for the name.
 */
using Axis.UI.Mvvm;
using System.Windows;
using System.Windows.Input;

namespace CameraCompanion.SignIn.SolmeBex.UserAccount {
    internal interface IUserAccountDialogViewModel : IExtendedDialogViewModelBase {
        ICommand SignOutCommand { get; }
        Visibility ProgressVisibility { get; }
        Visibility UserAccountVisibility { get; }
        string Email { get; }
        string Name { get; }
        Visibility NameVisibility { get; }
    }
}
