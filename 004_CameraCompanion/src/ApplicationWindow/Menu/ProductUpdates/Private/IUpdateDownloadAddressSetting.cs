using Common.Settings;

namespace CameraCompanion.ApplicationWindow.Menu.ProductUpdates.Private
{
    /// <summary>
    /// Setting kept by <c>Settings.UpdateDownloadAddress</c>.
    /// </summary>
    internal interface IUpdateDownloadAddressSetting : IReadSetting<string>
    {
    }
}
