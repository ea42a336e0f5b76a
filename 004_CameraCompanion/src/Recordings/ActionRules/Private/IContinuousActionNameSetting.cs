using Common.Settings;

namespace CameraCompanion.Recordings.ActionRules.Private
{
    /// <summary>
    /// Setting kept by <c>Settings.CameraContinuousActionName</c>.
    /// </summary>
    internal interface IContinuousActionNameSetting : IReadSetting<string>
    {
    }
}
