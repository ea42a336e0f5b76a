namespace CameraCompanion.Configuration.NonCameraDeviceConfig.Views
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;

    /// <summary>
    /// The configuration tool bar.
    /// </summary>
    public partial class DevicesConfigurationToolBar : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DevicesConfigurationToolBar"/> class.
        /// </summary>
        public DevicesConfigurationToolBar()
        {
            // Builds the settings button whose context menu holds the toolbar actions.
            this.InitializeComponent();
        }

        /// <summary>
        /// Opens the context menu below the button on a normal click.
        /// </summary>
        private void ContextButton_OnClick(object sender, RoutedEventArgs e)
        {
            this.ButtonContextMenu.Placement = PlacementMode.Bottom;
            this.ButtonContextMenu.PlacementTarget = this.ContextButton;
            this.ButtonContextMenu.IsOpen = true;
        }
    }
}
