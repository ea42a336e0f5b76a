using CameraCompanion.ApplicationWindow.Menu.Private.Feedback.Private;
using Common.Settings;

namespace CameraCompanion.Settings
{
    /// <summary>
    /// Password of the public mail server's account for feedback; the program holds none, so it comes
    /// from the application settings file.
    /// </summary>
    internal class FeedbackMailPassword : ApplicationReadOnlySetting<string>, IFeedbackMailPasswordSetting
    {
        public FeedbackMailPassword() : base(string.Empty)
        {
        }
    }
}
