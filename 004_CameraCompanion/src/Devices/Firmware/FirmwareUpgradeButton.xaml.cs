namespace CameraCompanion.Devices.Firmware
{
    using System.Windows;
    using System.Windows.Controls;
    using Axis.UI.Mvvm;

    public partial class FirmwareUpgradeButton : Button
    {
        /// <summary>
        /// Button whose appearance is defined entirely in its XAML.
        /// </summary>
        public FirmwareUpgradeButton()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The count follows the available upgrades while the button is shown.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            ViewLocator.NotifyLoaded(DataContext);
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            ViewLocator.NotifyUnloaded(DataContext);
        }
    }
}
