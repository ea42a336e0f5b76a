using System.Windows;
using System.Windows.Controls;
using Axis.UI.Mvvm;

namespace CameraCompanion.Devices.Firmware.Private.UpgradeDialog
{
    /// <summary>
    /// Interaction logic for FileUpgradeView.xaml
    /// </summary>
    internal partial class FileUpgradeView : UserControl
    {
        /// <summary>
        /// Code-behind loads the XAML and each device's row; the logic is in FileUpgradeViewModel.
        /// </summary>
        public FileUpgradeView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A device's row reads its state (ready, busy, inaccessible) once shown.
        /// </summary>
        private void OnDeviceLoaded(object sender, RoutedEventArgs e)
        {
            ViewLocator.NotifyLoaded(((FrameworkElement)sender).DataContext);
        }

        private void OnDeviceUnloaded(object sender, RoutedEventArgs e)
        {
            ViewLocator.NotifyUnloaded(((FrameworkElement)sender).DataContext);
        }
    }
}
