using Common.Settings;

namespace CameraCompanion.SetupWizard.InstallCameras
{
    /// <summary>
    /// Setting kept by <c>Settings.CameraLedActionRuleName</c>.
    /// </summary>
    internal interface ILedActionRuleNameSetting : IReadSetting<string>
    {
    }
}
