using CameraCompanion.ApplicationWindow.Menu.Private.Feedback.Private;
using Common.Settings;

namespace CameraCompanion.Settings
{
    /// <summary>
    /// Mail server for feedback, "host" or "host:port"; the default is the maker's internal server.
    /// </summary>
    internal class FeedbackMailServer : ApplicationReadOnlySetting<string>, IFeedbackMailServerSetting
    {
        public FeedbackMailServer() : base("mail.example")
        {
        }
    }
}
