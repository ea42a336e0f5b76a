namespace CameraCompanion.Recordings.MotionDetection.Private.Dialog
{
    /// <summary>
    /// Interaction logic for VmdDialog.xaml; the view model is supplied by the view service when the dialog is shown.
    /// </summary>
    internal partial class VmdDialog
    {
        public VmdDialog()
        {
            InitializeComponent();
        }
    }
}
