/*
 * Code-behind for a WPF user control whose only logic opens the clicked button's context menu
 * directly below that button.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace CameraCompanion.Devices.Storage.Private.Configuration.SDCard {
    /// <summary>
    /// Interaction logic for EmptySDCardsSlotControl.xaml
    /// </summary>
    internal partial class EmptySDCardsSlotControl : UserControl {
        public EmptySDCardsSlotControl() {
            InitializeComponent();
        }

        /// <summary>
        /// The sender must be a Button with a ContextMenu, or the cast or property access throws;
        /// the target is set before IsOpen so the menu anchors on this button.
        /// </summary>
        private void MenuButtonClicked(object sender, RoutedEventArgs e) {
            var button = (Button)sender;
            button.ContextMenu.Placement = PlacementMode.Bottom;
            button.ContextMenu.PlacementTarget = button;
            button.ContextMenu.IsOpen = true;
        }
    }
}
