using Common.Settings;

namespace CameraCompanion.LiveView.Light.Private
{
    /// <summary>
    /// Setting kept by <c>Settings.LightLevel</c>.
    /// </summary>
    internal interface ILightLevelSetting : IReadWriteSetting<int>
    {
    }
}
