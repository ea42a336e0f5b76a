namespace CameraCompanion.Configuration.Private.Cameras.Private.Recordings
{
    /// <summary>
    /// Edits a camera's continuous or motion recording profile; the view model is supplied by the
    /// view service when OpenProfileDialogCommand shows the dialog.
    /// </summary>
    internal partial class ProfileDialog
    {
        public ProfileDialog()
        {
            InitializeComponent();
        }
    }
}
