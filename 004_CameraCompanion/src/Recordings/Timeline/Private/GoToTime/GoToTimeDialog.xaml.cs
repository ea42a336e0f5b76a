namespace CameraCompanion.Recordings.Timeline.Private.GoToTime
{
    /// <summary>
    /// Asks for a time of day to move the timeline to; the view model is supplied by the view
    /// service when the dialog is shown.
    /// </summary>
    internal partial class GoToTimeDialog
    {
        public GoToTimeDialog()
        {
            InitializeComponent();
        }
    }
}
