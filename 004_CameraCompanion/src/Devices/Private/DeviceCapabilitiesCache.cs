/*
 * Single-instance cache of DeviceCapabilities per serial number; DeviceParameterCacheBase does the
 * caching and uses DeviceCapabilitiesParser to turn device parameter responses into values.
 */
using System.Threading.Tasks;
using Axis.Core.DependencyInjection;
using CameraCompanion.Configuration.Caching;

namespace CameraCompanion.Devices.Private
{
    [SingleInstance]
    internal class DeviceCapabilitiesCache : DeviceParameterCacheBase<DeviceCapabilities>, IDeviceCapabilitiesCache
    {
        public DeviceCapabilitiesCache(DeviceCapabilitiesParser deviceCapabilitiesParser)
            : base(deviceCapabilitiesParser)
        {
        }

        public Task<DeviceCapabilities> GetDeviceCapabilitiesAsync(string serialNumber)
        {
            return GetCachedValueAsync(serialNumber);
        }

        /// <summary>
        /// Fallback returned by the base class when no value is available: all four capabilities
        /// off, in the parser's order of application, PIR, VMD3 and light support.
        /// </summary>
        protected override DeviceCapabilities GetDefaultValue()
        {
            return new DeviceCapabilities(false, false, false, false);
        }
    }
}
