using Common.Settings;

namespace CameraCompanion.Devices.Discovery.Private
{
    /// <summary>
    /// Setting kept by <c>Settings.DiscoveryOptions</c>.
    /// </summary>
    internal interface IDiscoveryOptionsSettings : IReadSetting<DiscoveryOptionsSettings>
    {
    }
}
