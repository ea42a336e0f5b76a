using Common.Settings;

namespace CameraCompanion.Devices.DeviceConnection.Private
{
    /// <summary>
    /// Setting kept by <c>Settings.ConnectivityCheckInterval</c>.
    /// </summary>
    internal interface IConnectivityCheckIntervalSetting : IReadSetting<int>
    {
        System.TimeSpan Interval { get; }
    }
}
