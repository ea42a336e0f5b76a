/*
 * Account dialog view model that shows the user's email and name and offers a sign-out command. It
 * also exposes visibilities for the progress indicator, the account details and the name.
 */
using System.Windows.Input;
using System.Windows;
using Axis.UI.Mvvm;

namespace CameraCompanion.SignIn.UserAccount
{
    internal interface IUserAccountDialogViewModel : IExtendedDialogViewModelBase
    {
        ICommand SignOutCommand { get; }

        Visibility ProgressVisibility { get; }

        Visibility UserAccountVisibility { get; }

        string Email { get; }

        string Name { get; }

        Visibility NameVisibility { get; }
    }
}
