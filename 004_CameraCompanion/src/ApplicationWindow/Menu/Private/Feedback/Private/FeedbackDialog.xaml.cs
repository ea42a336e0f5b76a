namespace CameraCompanion.ApplicationWindow.Menu.Private.Feedback.Private
{
  /// <summary>
  /// Interaction logic for FeedbackDialog.xaml
  /// </summary>
  internal partial class FeedbackDialog
  {
    #region Constructor

    public FeedbackDialog()
    {
      // The view model is supplied by the view service when the dialog is shown.
      InitializeComponent();
    }

    #endregion
  }
}
