/*
 * Keeps a per-camera cache of stream profiles, refreshed at high priority as an ICachePlugin. A
 * refresh invalidates the camera's entry and reads a fixed set of device parameters. It then
 * classifies the device as multi-view and multi-port, converts the camera to a VAPIX camera, asks
 * the stream profile service for its new and old profiles and stores the result. Readers go
 * through the base class's GetCachedValueAsync. Removal is serialized per camera by an async lock
 * and skipped while the camera service still knows the device.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Axis.Core.Contracts;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using Axis.Core.Threading;
using Axis.Vapix;
using Axis.Vapix.Parameters;

using CameraCompanion.Cameras;
using CameraCompanion.Configuration.Caching;
using CameraCompanion.Devices.Parameters;
using CameraCompanion.Wrappers.Vapix.Param;

namespace CameraCompanion.Media.StreamProfiles.Private
{
    // Properties names the parameter definitions here, not the program's CameraCompanion.Properties resources.
    using Properties = Axis.Vapix.Parameters.Properties;

    [SingleInstance]
    internal class StreamProfilesCache : CameraCacheBase<IEnumerable<StreamProfile>>, IStreamProfilesCache, ICachePlugin
    {
        public StreamProfilesCache(
            IStreamProfileService streamProfileService,
            IParamClientWrapper paramClientWrapper,
            IToVapixDeviceConverter toVapixDeviceConverter,
            IVapixParametersParser vapixParametersParser,
            ICameraService cameraService)
        {
            this.streamProfileService = streamProfileService;
            this.paramClientWrapper = paramClientWrapper;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
            this.vapixParametersParser = vapixParametersParser;
            this.cameraService = cameraService;
        }

        public RefreshPriority RefreshPriority => RefreshPriority.High;

        /// <summary>
        /// Returns whatever the base cache holds or produces for the id; handling of unknown ids is
        /// left to the base class.
        /// </summary>
        public Task<IEnumerable<StreamProfile>> GetStreamProfilesAsync(CameraId cameraId)
        {
            return GetCachedValueAsync(cameraId);
        }

        public async Task RefreshAsync(Camera camera, CancellationToken ct)
        {
            // Invalidated before any device call, which is why the failure path below must call
            // SetLastCachedValueOrDefault.
            InvalidateCachedValue(camera.Id);

            try
            {
                var requestParameters = await this.paramClientWrapper.GetParametersAsync(
                    camera.Device, RequestParameters, ct);

                var isMultipleViewDevice = this.vapixParametersParser.IsMultipleViewDevice(requestParameters);
                // The multi-port result is passed to the converter as the quad-camera flag.
                var isQuadCam = this.vapixParametersParser.IsMultiplePortDevice(requestParameters);

                var vapixCamera = await this.toVapixDeviceConverter.ToVapixCameraAsync(
                    camera, isQuadCam, isMultipleViewDevice);

                var streamProfiles = await this.streamProfileService.GetNewAndOldStreamProfilesAsync(vapixCamera, ct);
                
                UpdateCachedValue(camera.Id, streamProfiles);
            }
            catch (VapixException e)
            {
                // Only VapixException is handled: SetLastCachedValueOrDefault is called before
                // rethrowing, so the caller still sees the failure. Any other exception leaves the
                // entry invalidated.
                Log.Warn($"Failed to get stream profiles for {camera}. {e}");
                SetLastCachedValueOrDefault(camera.Id);
                throw;
            }
        }

        public Task RefreshAsync(IEnumerable<Camera> cameras, CancellationToken ct)
        {
            Parameter.RequiresNotNull(cameras, nameof(cameras));

            // Refreshes all cameras concurrently with a shared token. The returned task faults if
            // any refresh fails, but only after every refresh has finished.
            return Task.WhenAll(cameras.Select(c => RefreshAsync(c, ct)));
        }

        public void Initialize(IEnumerable<Camera> cameras)
        {
            Parameter.RequiresNotNull(cameras, nameof(cameras));

            // Only seeds entries for each camera id; no device is contacted here.
            foreach (var cameraId in cameras.Select(c => c.Id))
            {
                InitializeCachedValue(cameraId);
            }
        }

        public async Task RemoveAsync(Camera camera)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));

            // Locks are created on demand and stay in cacheLocks after removal. RefreshAsync does
            // not take this lock.
            using (await this.cacheLocks.GetOrAdd(camera.Id, _ => new AsyncLock()).LockAsync())
            {
                if (this.cameraService.TryGetDevice(camera.SerialNumber, out _))
                {
                    // The device is still in CameraService - do not remove it.
                    return;
                }

                RemoveCachedValue(camera.Id);
            }
        }
        
        /// <summary>
        /// Empty sequence the base cache uses as its default value.
        /// </summary>
        protected override IEnumerable<StreamProfile> GetDefaultValue()
        {
            return Enumerable.Empty<StreamProfile>();
        }
        
        private readonly IStreamProfileService streamProfileService;
        private readonly IParamClientWrapper paramClientWrapper;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;
        private readonly IVapixParametersParser vapixParametersParser;
        private readonly ICameraService cameraService;
        private readonly ConcurrentDictionary<CameraId, AsyncLock> cacheLocks = new ConcurrentDictionary<CameraId, AsyncLock>();

        /// <summary>
        /// Read on each refresh; the parser decides the multi-view and multi-port layout from this
        /// response.
        /// </summary>
        private static readonly IList<string> RequestParameters = new List<string>
        {
           Properties.Firmware.Version,
           ImageSource.I(0).CameraTiltOrientation,
           Image.I_All.Enabled,
           Properties.Image.NbrOfViews,
           ImageSource.NbrOfSources,
           Brand.ProdType,
           Properties.System.Architecture,
           Properties.System.Soc
        };
    }
}
