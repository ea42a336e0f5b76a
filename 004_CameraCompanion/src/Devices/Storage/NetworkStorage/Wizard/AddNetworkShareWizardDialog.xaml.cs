using System.Windows;
using System.Windows.Controls;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Wizard
{
    internal partial class AddNetworkShareWizardDialog : Window
    {
        public AddNetworkShareWizardDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A password box cannot be bound, so its text is handed to the view model here.
        /// </summary>
        private void PasswordBoxPasswordChanged(object sender, RoutedEventArgs e)
        {
            if (DataContext is AddNetworkShareWizardDialogViewModel viewModel)
            {
                viewModel.Password = ((PasswordBox)sender).Password;
            }
        }
    }
}
