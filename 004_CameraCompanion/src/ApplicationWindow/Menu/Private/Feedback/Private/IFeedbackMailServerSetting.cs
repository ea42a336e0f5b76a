using Common.Settings;

namespace CameraCompanion.ApplicationWindow.Menu.Private.Feedback.Private
{
    /// <summary>
    /// Mail server the feedback is sent through, as "host" or "host:port".
    /// </summary>
    internal interface IFeedbackMailServerSetting : IReadSetting<string>
    {
    }
}
