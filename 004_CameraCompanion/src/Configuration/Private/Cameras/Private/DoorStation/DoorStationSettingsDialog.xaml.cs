/*
 * Code-behind for the door station settings dialog window; the constructor only loads its
 * XAML-defined content.
 */
using System.Windows;

namespace CameraCompanion.Configuration.Private.Cameras.Private.DoorStation
{
    /// <summary>
    /// Interaction logic for DoorStationSettingsDialog.xaml
    /// </summary>
    internal partial class DoorStationSettingsDialog : Window
    {
        public DoorStationSettingsDialog()
        {
            InitializeComponent();
        }
    }
}
