using System.Windows.Controls;

namespace CameraCompanion.Devices.Firmware.Private.UpgradeDialog
{
    /// <summary>
    /// Interaction logic for FileUpgradeView.xaml
    /// </summary>
    internal partial class FileUpgradeView : UserControl
    {
        /// <summary>
        /// Code-behind only loads the XAML; the logic is in FileUpgradeViewModel.
        /// </summary>
        public FileUpgradeView()
        {
            InitializeComponent();
        }
    }
}
