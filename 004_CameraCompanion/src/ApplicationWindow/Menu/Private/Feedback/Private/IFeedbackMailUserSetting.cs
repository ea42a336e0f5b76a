using Common.Settings;

namespace CameraCompanion.ApplicationWindow.Menu.Private.Feedback.Private
{
    /// <summary>
    /// User name of the account the feedback is sent with through the public mail server.
    /// </summary>
    internal interface IFeedbackMailUserSetting : IReadSetting<string>
    {
    }
}
