using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace CameraCompanion.Configuration.Private.Settings
{
    /// <summary>
    /// A folder path box with a browse button, bound to an IFolderBrowserControlViewModel
    /// (Path, BrowseCommand) in its DataContext; used by the customize page for the snapshot folder.
    /// </summary>
    public class FolderBrowserControl : UserControl
    {
        public FolderBrowserControl()
        {
            var browseButton = new Button { Content = "...", MinWidth = 30, Margin = new Thickness(4, 0, 0, 0) };
            browseButton.SetBinding(Button.CommandProperty, new Binding("BrowseCommand"));
            DockPanel.SetDock(browseButton, Dock.Right);

            var pathBox = new TextBox { VerticalContentAlignment = VerticalAlignment.Center };
            pathBox.SetBinding(TextBox.TextProperty, new Binding("Path") { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.LostFocus });

            var panel = new DockPanel { LastChildFill = true };
            panel.Children.Add(browseButton);
            panel.Children.Add(pathBox);
            Content = panel;
        }
    }
}
