using System.Windows;
using System.Windows.Controls;
using CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Private.AddManually;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Wizard
{
    /// <summary>
    /// The body of the add-recorder / add-network-share dialogs: the storage choice, then the wizard pages.
    /// </summary>
    internal partial class AddNetworkShareWizardControl : UserControl
    {
        public AddNetworkShareWizardControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A password box cannot be bound, so its text is handed to the page view model here.
        /// </summary>
        private void PasswordBoxPasswordChanged(object sender, RoutedEventArgs e)
        {
            var box = (PasswordBox)sender;
            if (box.DataContext is INetworkShareControlViewModel viewModel)
            {
                viewModel.Password = box.Password;
            }
        }
    }
}
