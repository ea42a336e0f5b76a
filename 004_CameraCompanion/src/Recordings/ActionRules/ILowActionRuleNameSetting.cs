using Common.Settings;

namespace CameraCompanion.Recordings.ActionRules
{
    /// <summary>
    /// Setting kept by <c>Settings.CameraLowQualityActionRuleName</c>.
    /// </summary>
    internal interface ILowActionRuleNameSetting : IReadSetting<string>
    {
    }
}
