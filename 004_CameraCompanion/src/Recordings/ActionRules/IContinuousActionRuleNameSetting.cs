using Common.Settings;

namespace CameraCompanion.Recordings.ActionRules
{
    /// <summary>
    /// Setting kept by <c>Settings.CameraContinuousActionRuleName</c>.
    /// </summary>
    internal interface IContinuousActionRuleNameSetting : IReadSetting<string>
    {
    }
}
