using System.Windows.Controls;

namespace CameraCompanion.Devices.Maintenance
{
    /// <summary>
    /// The maintenance wizard's first page: the restore or factory default running on the device.
    /// </summary>
    internal partial class MaintenanceControl : UserControl
    {
        public MaintenanceControl()
        {
            InitializeComponent();
        }
    }
}
