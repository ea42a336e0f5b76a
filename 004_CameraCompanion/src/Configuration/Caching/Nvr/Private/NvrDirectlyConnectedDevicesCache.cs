/*
 * Caches, per NVR serial, the devices that the NVR connected devices service reports as directly
 * connected to that NVR, using the shared NVR cache base for refresh, locking and fallback.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using CameraCompanion.Common.Service.Cache;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Nvr;
using CameraCompanion.Devices.Nvr.ConnectedDevices;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.NvrClientWrappers;

namespace CameraCompanion.Configuration.Caching.Nvr.Private
{
    [SingleInstance]
    internal class NvrDirectlyConnectedDevicesCache
        : NvrCacheBase<IReadOnlyCollection<DirectlyConnectedDevice>>,
          INvrDirectlyConnectedDevicesCache
    {
        private readonly INvrConnectedDevicesService nvrConnectedDevicesService;
        /// <summary>
        /// One read-only empty collection serves as the default for every serial, so no list is
        /// allocated per call.
        /// </summary>
        private readonly IReadOnlyCollection<DirectlyConnectedDevice> defaultValue =
            new List<DirectlyConnectedDevice>().AsReadOnly();

        public NvrDirectlyConnectedDevicesCache(INvrService nvrService, IDeviceSerialLocker deviceSerialLocker,
            ISimpleTaskCache<string> taskCache,
            INvrConnectedDevicesService nvrConnectedDevicesService)
            : base(nvrService, deviceSerialLocker, taskCache)
        {
            this.nvrConnectedDevicesService = nvrConnectedDevicesService;
        }

        public Task<IReadOnlyCollection<DirectlyConnectedDevice>> GetAsync(string serialNumber)
        {
            // The serial is not checked here, so a null or blank serial goes straight to the base
            // cache lookup.
            return GetCachedValueAsync(serialNumber);
        }

        protected override IReadOnlyCollection<DirectlyConnectedDevice> GetDefaultValue()
        {
            return defaultValue;
        }

        protected override Task<IReadOnlyCollection<DirectlyConnectedDevice>> RetrieveCacheValueAsync(Device device,
            CancellationToken ct)
        {
            // The service task is returned without await. The base awaits it inside its try block,
            // so both synchronous throws and faulted tasks reach its failure handling.
            return nvrConnectedDevicesService.GetDevicesAsync(device, ct);
        }
    }
}
