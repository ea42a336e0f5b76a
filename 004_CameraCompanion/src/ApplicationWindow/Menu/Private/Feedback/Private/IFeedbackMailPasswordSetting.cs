using Common.Settings;

namespace CameraCompanion.ApplicationWindow.Menu.Private.Feedback.Private
{
    /// <summary>
    /// Password of the account the feedback is sent with through the public mail server.
    /// </summary>
    internal interface IFeedbackMailPasswordSetting : IReadSetting<string>
    {
    }
}
