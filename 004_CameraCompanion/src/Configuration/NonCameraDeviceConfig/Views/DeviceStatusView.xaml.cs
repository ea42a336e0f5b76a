namespace CameraCompanion.Configuration.NonCameraDeviceConfig.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for DeviceStatusView.xaml
    /// </summary>
    public partial class DeviceStatusView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceStatusView"/> class.
        /// </summary>
        public DeviceStatusView()
        {
            this.InitializeComponent();
        }
    }
}
