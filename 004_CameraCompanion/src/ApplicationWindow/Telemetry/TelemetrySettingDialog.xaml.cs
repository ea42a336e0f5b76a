namespace CameraCompanion.ApplicationWindow.Telemetry
{
    /// <summary>
    /// Interaction logic for TelemetrySettingDialog.xaml; the view model is supplied by the view service when the dialog is shown.
    /// </summary>
    internal partial class TelemetrySettingDialog
    {
        public TelemetrySettingDialog()
        {
            InitializeComponent();
        }
    }
}
