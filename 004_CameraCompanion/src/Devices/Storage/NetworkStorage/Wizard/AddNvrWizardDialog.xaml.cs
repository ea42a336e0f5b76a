using System.Windows;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Wizard
{
    /// <summary>
    /// Hosts AddNetworkShareWizardControl, which holds the storage choice and the wizard pages.
    /// </summary>
    internal partial class AddNvrWizardDialog : Window
    {
        public AddNvrWizardDialog()
        {
            InitializeComponent();
        }
    }
}
