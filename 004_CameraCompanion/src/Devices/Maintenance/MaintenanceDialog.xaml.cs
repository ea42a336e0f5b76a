using System.Windows;

namespace CameraCompanion.Devices.Maintenance
{
    /// <summary>
    /// Interaction logic for MaintenanceDialog.xaml
    /// </summary>
    internal partial class MaintenanceDialog
    {
        /// <summary>
        /// Behaviour lives in MaintenanceDialogViewModel.
        /// </summary>
        public MaintenanceDialog()
        {
            InitializeComponent();
        }
    }
}
