using Common.Settings;

namespace CameraCompanion.Recordings.ActionRules.Private
{
    /// <summary>
    /// Setting kept by <c>Settings.CameraMotionActionName</c>.
    /// </summary>
    internal interface IMotionActionNameSetting : IReadSetting<string>
    {
    }
}
