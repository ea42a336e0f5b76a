using System.Windows;
using System.Windows.Controls;

namespace CameraCompanion.Sites.Access.Workspace
{
    /// <summary>
    /// Dialog asking for the site password; a PasswordBox does not bind, so its text is passed on here.
    /// </summary>
    internal partial class EnterPasswordDialog : Window
    {
        public EnterPasswordDialog()
        {
            InitializeComponent();
        }

        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            ((IEnterPasswordDialogViewModel)DataContext).EnteredPassword = ((PasswordBox)sender).Password;
        }
    }
}
