/*
 * Caches each camera's PTZ capabilities by camera id on top of CameraCacheBase. Initialize seeds
 * entries for the known cameras. RefreshAsync queries the camera through the PTZ client and stores
 * the result, and readers await the stored value through GetPtzCapabilitiesAsync. RemoveAsync
 * drops a camera's entry.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using Axis.Vapix;
using Axis.Vapix.Ptz;
using CameraCompanion.Cameras;
using CameraCompanion.Configuration.Caching;

namespace CameraCompanion.Devices.Ptz.Private
{
    [SingleInstance]
    internal class PtzCapabilitiesCache : CameraCacheBase<PtzCapabilities>, ICachePlugin, IPtzCapabilitiesCache
    {
        private readonly IPtzClient ptzClient;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;

        public PtzCapabilitiesCache(IPtzClient ptzClient, IToVapixDeviceConverter toVapixDeviceConverter)
        {
            this.ptzClient = ptzClient;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
        }

        public RefreshPriority RefreshPriority => RefreshPriority.High;

        public Task<PtzCapabilities> GetPtzCapabilitiesAsync(CameraId cameraId)
        {
            return GetCachedValueAsync(cameraId);
        }

        public async Task RefreshAsync(Camera camera, CancellationToken ct)
        {
            // The entry is invalidated first, then refilled either with the fetched value or, on a
            // VAPIX error, with the last known value or the default.
            InvalidateCachedValue(camera.Id);

            try
            {
                var capabilities = await ptzClient.GetPtzCapabilitiesAsync(await toVapixDeviceConverter.ToVapixVideoSourceAsync(camera), ct);
                UpdateCachedValue(camera.Id, capabilities);
            }
            catch (VapixException e)
            {
                Log.Warn($"Failed to get PTZ capabilities for {camera}, {e}");
                // The previous value or the no-PTZ default is restored before rethrowing, so the
                // caller still sees the failure. Exceptions other than VapixException are not
                // caught here.
                SetLastCachedValueOrDefault(camera.Id);
                throw;
            }
        }

        public Task RefreshAsync(IEnumerable<Camera> cameras, CancellationToken ct)
        {
            Parameter.RequiresNotNull(cameras, nameof(cameras));

            // All cameras refresh concurrently. The combined task faults if any single refresh
            // throws, while the other refreshes still run to completion.
            return Task.WhenAll(cameras.Select(c => RefreshAsync(c, ct)));
        }

        public void Initialize(IEnumerable<Camera> cameras)
        {
            Parameter.RequiresNotNull(cameras, nameof(cameras));
            foreach (var cameraId in cameras.Select(c => c.Id))
            {
                InitializeCachedValue(cameraId);
            }
        }

        public Task RemoveAsync(Camera camera)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));

            RemoveCachedValue(camera.Id);
            return Task.CompletedTask;
        }

        protected override PtzCapabilities GetDefaultValue()
        {
            // The fallback when nothing has been fetched: all three capability flags are false.
            return new PtzCapabilities(false, false, false);
        }
    }
}
