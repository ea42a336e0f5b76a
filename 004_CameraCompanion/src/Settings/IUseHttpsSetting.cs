using Common.Settings;

namespace CameraCompanion.Settings
{
    /// <summary>
    /// Setting kept by <c>Settings.UseHttps</c>.
    /// </summary>
    internal interface IUseHttpsSetting : IReadWriteSetting<bool>
    {
    }
}
