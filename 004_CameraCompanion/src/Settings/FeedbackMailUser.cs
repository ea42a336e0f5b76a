using CameraCompanion.ApplicationWindow.Menu.Private.Feedback.Private;
using Common.Settings;

namespace CameraCompanion.Settings
{
    /// <summary>
    /// User name of the public mail server's account for feedback; the program holds none, so it comes
    /// from the application settings file.
    /// </summary>
    internal class FeedbackMailUser : ApplicationReadOnlySetting<string>, IFeedbackMailUserSetting
    {
        public FeedbackMailUser() : base(string.Empty)
        {
        }
    }
}
