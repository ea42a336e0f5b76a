/*
 * Code-behind for a WPF control whose menu button opens its context menu anchored beneath the
 * button.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace CameraCompanion.Devices.Storage.Private.Configuration.SDCard {
    /// <summary>
    /// Interaction logic for SDCardCameraControl.xaml
    /// </summary>
    internal partial class SDCardCameraControl : UserControl {
        public SDCardCameraControl() {
            InitializeComponent();
        }

        /// <summary>
        /// Requires a Button sender that carries a ContextMenu; placement and target are set before
        /// the menu opens so it appears under the clicked button.
        /// </summary>
        private void MenuButtonClicked(object sender, RoutedEventArgs e) {
            var button = (Button)sender;
            button.ContextMenu.Placement = PlacementMode.Bottom;
            button.ContextMenu.PlacementTarget = button;
            button.ContextMenu.IsOpen = true;
        }
    }
}
