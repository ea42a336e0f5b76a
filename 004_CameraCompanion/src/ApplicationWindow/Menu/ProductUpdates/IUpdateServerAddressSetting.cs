using Common.Settings;

namespace CameraCompanion.ApplicationWindow.Menu.ProductUpdates
{
    /// <summary>
    /// Setting kept by <c>Settings.UpdateServerAddress</c>.
    /// </summary>
    internal interface IUpdateServerAddressSetting : IReadSetting<string>
    {
    }
}
