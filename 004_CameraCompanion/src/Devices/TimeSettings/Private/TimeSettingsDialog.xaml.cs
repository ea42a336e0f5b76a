/*
 * Code-behind for the time settings dialog; it only initializes its XAML components.
 */
namespace CameraCompanion.Devices.TimeSettings.Private
{
    internal partial class TimeSettingsDialog
    {
        public TimeSettingsDialog()
        {
            InitializeComponent();
        }
    }
}
