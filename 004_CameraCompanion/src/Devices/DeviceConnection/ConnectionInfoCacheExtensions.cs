using CameraCompanion.Devices;

namespace CameraCompanion.Devices.DeviceConnection
{
    /// <summary>
    /// The blocking form of <see cref="IConnectionInfoCache.GetConnectionInfoAsync(string)"/> that
    /// older callers use: it waits until the device's connection info is set.
    /// </summary>
    public static class ConnectionInfoCacheExtensions
    {
        public static ConnectionInfo GetConnectionInfo(this IConnectionInfoCache cache, string serialNumber)
        {
            return cache.GetConnectionInfoAsync(serialNumber).GetAwaiter().GetResult();
        }

        public static ConnectionInfo GetConnectionInfo(this IConnectionInfoCache cache, Device device)
        {
            return cache.GetConnectionInfoAsync(device).GetAwaiter().GetResult();
        }
    }
}
