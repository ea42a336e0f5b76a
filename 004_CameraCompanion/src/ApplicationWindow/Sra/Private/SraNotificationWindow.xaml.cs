namespace CameraCompanion.ApplicationWindow.Sra.Private
{
    /// <summary>
    /// Interaction logic for SraNotificationWindow.xaml; the view model is supplied by the view service when the dialog is shown.
    /// </summary>
    internal partial class SraNotificationWindow
    {
        public SraNotificationWindow()
        {
            InitializeComponent();
        }
    }
}
