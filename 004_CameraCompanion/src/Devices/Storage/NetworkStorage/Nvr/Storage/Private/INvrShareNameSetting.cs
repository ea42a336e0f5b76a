using Common.Settings;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage.Private
{
    /// <summary>
    /// Setting kept by <c>Settings.NetworkShareName</c>.
    /// </summary>
    internal interface INvrShareNameSetting : IReadSetting<string>
    {
    }
}
