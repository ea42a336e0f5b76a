/*
 * Caches each device's lens distortion vector by serial number on top of a manually refreshed
 * device cache base. Values come from the lens parameter service. A protocol error is taken to
 * mean the device does not support lens profiles, and yields a fixed default vector. Any other
 * VAPIX error is logged and rethrown.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Media3D;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using Axis.Vapix;
using CameraCompanion.Cameras;
using CameraCompanion.Common.Service.Cache;
using CameraCompanion.Configuration.Caching;
using CameraCompanion.Configuration.Caching.Manual;

namespace CameraCompanion.Devices.LensParam.Private
{
    /// <summary>
    /// Wraps the distortion vector in a class so it can serve as the cache's value type.
    /// </summary>
    internal class LensProfile
    {
        public LensProfile(Vector3D vector)
        {
            Vector = vector;
        }
        
        public Vector3D Vector { get; }
    }

    [SingleInstance]
    internal class LensProfileCache : ManuallyRefreshedDeviceCachePluginBase<LensProfile>, ILensProfileCache
    {
        /// <summary>
        /// Fixed vector used by GetDefaultValue, both for devices that answer with a protocol error
        /// and wherever the base class asks for a default.
        /// </summary>
        private static readonly Vector3D DefaultLensProfile = new Vector3D(-43.9707, 29.1485, 715.7322);

        private readonly ILensParamService lensParamService;

        public LensProfileCache(ICameraService cameraService, ISimpleTaskCache<string> taskCache, ILensParamService lensParamService)
            : base(cameraService, taskCache)
        {
            this.lensParamService = lensParamService;
        }

        public override RefreshPriority RefreshPriority => RefreshPriority.High;

        public async Task<Vector3D> GetLensProfilesAsync(string serial)
        {
            // The base class looks up the cached profile for the serial; only its vector is
            // exposed to callers.
            return (await GetCachedValueAsync(serial)).Vector;
        }

        protected override async Task<LensProfile> RetrieveValueFromDeviceAsync(Device device, CancellationToken ct)
        {
            try
            {
                return new LensProfile(await lensParamService.GetLensParamAsync(device, ct));
            }
            catch (VapixProtocolException e)
            {
                // A protocol error is read as "not supported", so the device gets the default
                // vector rather than a failure.
                Log.Debug($"Lens profile not supported for {device}, using default profile, {e}");
                return GetDefaultValue();
            }
            catch (VapixException e)
            {
                // Any other VAPIX error is rethrown after logging, so the default is not returned
                // for it.
                Log.Warn($"Could not get lens profile for {device}, {e}");
                throw;
            }
        }

        protected override LensProfile GetDefaultValue()
        {
            return new LensProfile(DefaultLensProfile);
        }
    }
}
