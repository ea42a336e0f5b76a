namespace CameraCompanion.ApplicationWindow.Telemetry.Private
{
    /// <summary>
    /// Interaction logic for TelemetryNotification.xaml; the view model is supplied by the view service when the dialog is shown.
    /// </summary>
    internal partial class TelemetryNotification
    {
        public TelemetryNotification()
        {
            InitializeComponent();
        }
    }
}
