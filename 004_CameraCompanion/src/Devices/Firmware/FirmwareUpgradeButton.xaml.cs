namespace CameraCompanion.Devices.Firmware
{
    using System.Windows.Controls;

    public partial class FirmwareUpgradeButton : Button
    {
        /// <summary>
        /// Button whose appearance is defined entirely in its XAML.
        /// </summary>
        public FirmwareUpgradeButton()
        {
            InitializeComponent();
        }
    }
}
