/*
 * Single-instance cache of DeviceInfo per serial number, filled by DeviceParameterCacheBase
 * through DeviceInfoParser. The Device overload just keys on device.SerialNumber, so both
 * overloads share the same entries.
 */
using System.Threading.Tasks;
using Axis.Core.DependencyInjection;
using CameraCompanion.Configuration.Caching;

namespace CameraCompanion.Devices.Private
{
    [SingleInstance]
    internal class DeviceInfoCache : DeviceParameterCacheBase<DeviceInfo>, IDeviceInfoCache
    {
        public DeviceInfoCache(DeviceInfoParser deviceInfoParser)
            : base(deviceInfoParser)
        {
        }

        public Task<DeviceInfo> GetDeviceInfoAsync(string serialNumber)
        {
            return GetCachedValueAsync(serialNumber);
        }

        public Task<DeviceInfo> GetDeviceInfoAsync(Device device)
        {
            return GetDeviceInfoAsync(device.SerialNumber);
        }

        /// <summary>
        /// DeviceInfo.Empty is the base class's fallback when no parsed value is available.
        /// </summary>
        protected override DeviceInfo GetDefaultValue()
        {
            return DeviceInfo.Empty;
        }
    }
}
