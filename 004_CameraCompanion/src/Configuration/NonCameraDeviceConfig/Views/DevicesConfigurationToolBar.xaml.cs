namespace CameraCompanion.Configuration.NonCameraDeviceConfig.Views
{
    using System.Windows.Controls;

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
    }
}
