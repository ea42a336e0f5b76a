using Common.Settings;

namespace CameraCompanion.Devices.ActionRules.Private
{
    /// <summary>
    /// Setting kept by <c>Settings.CameraLowActionName</c>.
    /// </summary>
    internal interface ILowActionNameSetting : IReadSetting<string>
    {
    }
}
