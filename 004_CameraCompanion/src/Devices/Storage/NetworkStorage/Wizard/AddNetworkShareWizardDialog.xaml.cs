using System.Windows;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Wizard
{
    /// <summary>
    /// Hosts AddNetworkShareWizardControl, which holds the storage choice and the wizard pages.
    /// </summary>
    internal partial class AddNetworkShareWizardDialog : Window
    {
        public AddNetworkShareWizardDialog()
        {
            InitializeComponent();
        }
    }
}
