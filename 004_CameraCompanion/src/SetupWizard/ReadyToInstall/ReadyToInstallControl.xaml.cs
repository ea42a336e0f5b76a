/*
 * Code-behind for the ready-to-install page view, which only loads its XAML layout.
 */
using System.Windows.Controls;

namespace CameraCompanion.SetupWizard.ReadyToInstall
{
    internal partial class ReadyToInstallControl : UserControl
    {
        public ReadyToInstallControl()
        {
            InitializeComponent();
        }
    }
}
