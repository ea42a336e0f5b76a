/*
 * Caches DeviceInfo per serial number through the base class, which is given DeviceInfoParser and
 * a task cache keyed by string. Both lookup overloads end in the same serial-number lookup, and
 * DeviceInfo.Empty is supplied whenever the base class asks for a default value.
 */
using System.Threading.Tasks;
using Axis.Core.DependencyInjection;
using CameraCompanion.Common.Service.Cache;
using CameraCompanion.Configuration.Caching;

namespace CameraCompanion.Devices.Cache.Private
{
    [SingleInstance]
    internal class DeviceInfoCache : DeviceParameterCacheBase<DeviceInfo>, IDeviceInfoCache
    {
        public DeviceInfoCache(DeviceInfoParser deviceInfoParser, ITaskCache<string, DeviceInfo> taskCache) : base(deviceInfoParser, taskCache)
        {
        }

        public Task<DeviceInfo> GetDeviceInfoAsync(string serialNumber)
        {
            return GetCachedValueAsync(serialNumber);
        }

        /// <summary>
        /// Only SerialNumber is used, so any Device with the same serial number shares one cache
        /// entry.
        /// </summary>
        public Task<DeviceInfo> GetDeviceInfoAsync(Device device)
        {
            return GetDeviceInfoAsync(device.SerialNumber);
        }

        protected override DeviceInfo GetDefaultValue()
        {
            return DeviceInfo.Empty;
        }
    }
}
