/*
 * Code-behind for a menu button that, when clicked, opens its help context menu anchored to the
 * button and placed below it.
 */
using System.Windows;
using System.Windows.Controls;

namespace CameraCompanion.ApplicationWindow.Menu
{
    public partial class MenuButtonControl : UserControl
    {
        public MenuButtonControl()
        {
            InitializeComponent();
        }
        
        private void OnMenuButtonClicked(object sender, RoutedEventArgs e)
        {
            // The menu is opened from code, so its anchor has to be set here before opening it.
            HelpContextMenu.PlacementTarget = MenuButton;
            HelpContextMenu.IsOpen = true;
        }

        private void HelpContextMenu_OnOpened(object sender, RoutedEventArgs e)
        {
            var contextMenu = ((ContextMenu)sender);
            contextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
        }
    }
}
