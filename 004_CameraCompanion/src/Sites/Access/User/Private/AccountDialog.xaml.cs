using System.Windows;
using System.Windows.Controls;

namespace CameraCompanion.Sites.Access.User.Private
{
    /// <summary>
    /// Dialog for the operator or viewer account; a PasswordBox does not bind, so its text is passed on here.
    /// </summary>
    internal partial class AccountDialog : Window
    {
        public AccountDialog()
        {
            InitializeComponent();
        }

        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            ((IAccountDialogViewModel)DataContext).Password = ((PasswordBox)sender).Password;
        }

        private void OnConfirmPasswordChanged(object sender, RoutedEventArgs e)
        {
            ((IAccountDialogViewModel)DataContext).ConfirmPassword = ((PasswordBox)sender).Password;
        }
    }
}
