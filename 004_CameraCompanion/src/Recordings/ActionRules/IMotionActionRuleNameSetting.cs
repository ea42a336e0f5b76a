using Common.Settings;

namespace CameraCompanion.Recordings.ActionRules
{
    /// <summary>
    /// Setting kept by <c>Settings.CameraMotionActionRuleName</c>.
    /// </summary>
    internal interface IMotionActionRuleNameSetting : IReadSetting<string>
    {
    }
}
