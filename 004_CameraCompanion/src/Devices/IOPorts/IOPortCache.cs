/*
 * Serves each device's IO port list by serial number through the shared base class, which receives
 * the injected parser and task cache in the constructor; GetIOPortsAsync only forwards the serial
 * number to the base lookup.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CameraCompanion.Devices.IOPorts.Private;
using CameraCompanion.Configuration.Caching;
using CameraCompanion.Common.Service.Cache;
using Axis.Core.DependencyInjection;

namespace CameraCompanion.Devices.IOPorts
{
    /// <summary>
    /// Caches IO ports of devices
    /// </summary>
    [SingleInstance]
    internal class IOPortCache : DeviceParameterCacheBase<IReadOnlyList<IOPort>>, IIOPortCache
    {
        ///<inheritdoc/>
        public IOPortCache(IOPortParamParser ioPortParamParser, ITaskCache<string, IReadOnlyList<IOPort>> taskCache) : base(ioPortParamParser, taskCache)
        {
        }

        ///<inheritdoc/>
        public Task<IReadOnlyList<IOPort>> GetIOPortsAsync(string serialNumber)
        {
            return GetCachedValueAsync(serialNumber);
        }

        ///<inheritdoc/>
        protected override IReadOnlyList<IOPort> GetDefaultValue()
        {
            // Supplies an empty read-only list as the default, so callers see an empty list, never
            // null, whenever the base class uses the default.
            return new List<IOPort>().AsReadOnly();
        }
    }
}
