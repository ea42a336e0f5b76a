namespace CameraCompanion.ApplicationWindow.About
{
    /// <summary>
    /// Interaction logic for AboutDialog.xaml; the view model is supplied by the view service when the dialog is shown.
    /// </summary>
    internal partial class AboutDialog
    {
        public AboutDialog()
        {
            InitializeComponent();
        }
    }
}
