namespace CameraCompanion.ApplicationWindow
{
    /// <summary>
    /// The main window; IApplicationService.Start shows it for the main window view model.
    /// </summary>
    internal partial class MainWindow
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
