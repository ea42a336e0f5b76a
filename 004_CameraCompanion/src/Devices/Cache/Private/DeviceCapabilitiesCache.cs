/*
 * Serves device capabilities per serial number through the shared parameter cache base, which is
 * given the capabilities parser and a task cache keyed by string. This class adds only the public
 * lookup and the default value.
 */
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using CameraCompanion.Common.Service.Cache;
using CameraCompanion.Configuration.Caching;

namespace CameraCompanion.Devices.Cache.Private
{
    [SingleInstance]
    internal class DeviceCapabilitiesCache : DeviceParameterCacheBase<DeviceCapabilities>, IDeviceCapabilitiesCache
    {
        public DeviceCapabilitiesCache(DeviceCapabilitiesParser deviceCapabilitiesParser, ITaskCache<string, DeviceCapabilities> taskCache)
            : base(deviceCapabilitiesParser, taskCache)
        {
        }

        public Task<DeviceCapabilities> GetDeviceCapabilitiesAsync(string serialNumber)
        {
            return GetCachedValueAsync(serialNumber);
        }

        /// <summary>
        /// The default is a capabilities object with every flag false.
        /// </summary>
        protected override DeviceCapabilities GetDefaultValue()
        {
            return new DeviceCapabilities();
        }
    }
}
