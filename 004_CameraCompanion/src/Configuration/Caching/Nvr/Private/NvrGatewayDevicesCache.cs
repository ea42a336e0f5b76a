/*
 * Caches, by serial number, the gateway devices configured on each NVR. The value is wrapped in a
 * ClientResponse, so success and failure are part of what gets cached. GetAsync reads through the
 * inherited GetCachedValueAsync, and this class supplies only a failed-response default and the
 * fetch from the gateway configuration service.
 */
using Axis.Core.DependencyInjection;
using CameraCompanion.Common.Service;
using CameraCompanion.Common.Service.Cache;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Nvr;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage.Installation.Gateway;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Configuration.Caching.Nvr.Private
{
    [SingleInstance]
    internal class NvrGatewayDevicesCache : NvrCacheBase<ClientResponse<IReadOnlyList<GatewayDevice>>>, INvrGatewayDevicesCache
    {
        private readonly INvrGatewayConfigurationService nvrGatewayConfigurationService;

        public NvrGatewayDevicesCache(
            INvrService nvrService,
            IDeviceSerialLocker deviceSerialLocker,
            ISimpleTaskCache<string> taskCache,
            INvrGatewayConfigurationService nvrGatewayConfigurationService)
            : base(nvrService, deviceSerialLocker, taskCache)
        {
            this.nvrGatewayConfigurationService = nvrGatewayConfigurationService;
        }

        public Task<ClientResponse<IReadOnlyList<GatewayDevice>>> GetAsync(string serial)
        {
            return GetCachedValueAsync(serial);
        }

        /// <summary>
        /// Unlike the null defaults of the other NVR caches, the default here is the shared
        /// FailedResponse instance. Callers therefore check the response state instead of testing
        /// for null.
        /// </summary>
        protected override ClientResponse<IReadOnlyList<GatewayDevice>> GetDefaultValue()
        {
            return ClientResponse<IReadOnlyList<GatewayDevice>>.FailedResponse;
        }

        protected override Task<ClientResponse<IReadOnlyList<GatewayDevice>>> RetrieveCacheValueAsync(Device device, CancellationToken ct)
        {
            // The service's ClientResponse is returned as it is, so a failed response from the
            // service is kept in the cache just like a successful one.
            return nvrGatewayConfigurationService.GetConfiguredDevicesAsync(device, ct);
        }
    }
}
