namespace CameraCompanion.Devices.Firmware.Private.UpgradeDialog
{
    using System.Windows;
    using Axis.UI.Mvvm;

    /// <summary>
    /// The firmware upgrade dialog; its content is the view of FirmwareUpgradeDialogViewModel.UpgradeContentViewModel.
    /// </summary>
    internal partial class FirmwareUpgradeDialog
    {
        public FirmwareUpgradeDialog()
        {
            InitializeComponent();
        }

        private void OnContentLoaded(object sender, RoutedEventArgs e)
        {
            ViewLocator.NotifyLoaded(((FrameworkElement)sender).DataContext);
        }

        private void OnContentUnloaded(object sender, RoutedEventArgs e)
        {
            ViewLocator.NotifyUnloaded(((FrameworkElement)sender).DataContext);
        }
    }
}
