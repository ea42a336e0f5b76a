namespace CameraCompanion.ApplicationWindow.Menu.Private.Feedback.Private
{
    /// <summary>
    /// Kind of feedback; an error attaches a system report to the mail.
    /// </summary>
    internal enum FeedbackCategory
    {
        Information,

        Error
    }
}
