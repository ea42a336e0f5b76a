using Common.Settings;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Private
{
    /// <summary>
    /// Setting kept by <c>Settings.NetworkShareName</c>.
    /// </summary>
    internal interface INetworkShareNameSetting : IReadSetting<string>
    {
    }
}
