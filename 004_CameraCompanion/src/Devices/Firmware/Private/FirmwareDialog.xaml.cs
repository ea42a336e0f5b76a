/*
 * Code-behind for a WPF dialog window that only loads its XAML.
 */
using System.Windows;

namespace CameraCompanion.Devices.Firmware.Private
{
    internal partial class FirmwareDialog : Window
    {
        public FirmwareDialog()
        {
            InitializeComponent();
        }
    }
}
