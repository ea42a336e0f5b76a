namespace CameraCompanion.Recordings.Schedules.Private
{
    /// <summary>
    /// Interaction logic for AddEditScheduleDialog.xaml; the view model is supplied by the view service when the dialog is shown.
    /// </summary>
    internal partial class AddEditScheduleDialog
    {
        public AddEditScheduleDialog()
        {
            InitializeComponent();
        }
    }
}
