using System.Windows;
using System.Windows.Controls;

namespace CameraCompanion.SetupWizard.TiltOrientationSelection
{
    /// <summary>
    /// Interaction logic for TiltOrientationControl.xaml
    /// </summary>
    internal partial class TiltOrientationControl : UserControl
    {
        /// <summary>
        /// Code-behind only loads the XAML; behaviour lives in the page view model.
        /// </summary>
        public TiltOrientationControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A device's snapshot is fetched when its row first shows.
        /// </summary>
        private void OnDeviceLoaded(object sender, RoutedEventArgs e)
        {
            Axis.UI.Mvvm.ViewLocator.NotifyLoaded(((FrameworkElement)sender).DataContext);
        }
    }
}
