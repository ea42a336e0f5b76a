using System.Windows;

namespace CameraCompanion.Sites.Access.User.Private
{
    // AdminAccountDialog.xaml 的互動邏輯
    internal partial class AdminAccountDialog : Window
    {
        public AdminAccountDialog()
        {
            // Loads the XAML and assigns the three password box fields, so they are null before
            // this call.
            InitializeComponent();
        }

        /// <summary>
        /// A PasswordBox does not bind, so the three boxes pass their text on to the view model here.
        /// </summary>
        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            var viewModel = (IAdminAccountDialogViewModel)DataContext;
            viewModel.CurrentPassword = CurrentPasswordBox.Password;
            viewModel.Password = PasswordBox.Password;
            viewModel.ConfirmPassword = ConfirmPasswordBox.Password;
        }
    }
}
