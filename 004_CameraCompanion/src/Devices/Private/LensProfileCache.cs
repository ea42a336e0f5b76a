/*
 * Single-instance, manually refreshed cache of per-camera lens profiles keyed by serial number. A
 * refresh invalidates the entry, fetches fresh parameters through ILensParamService and stores
 * them. A protocol error means the profile is unsupported: the last cached value or
 * DefaultLensProfile is kept quietly. Any other Vapix error does the same but is then rethrown.
 */
using System.Threading.Tasks;
using System.Windows.Media.Media3D;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using Axis.Vapix;
using CameraCompanion.Cameras;
using CameraCompanion.Configuration.Caching;
using Media3D = System.Windows.Media.Media3D.Vector3D;

namespace CameraCompanion.Devices.Private
{
    [SingleInstance]
    internal class LensProfileCache : ManuallyRefreshedDeviceCacheBase<Vector3D>, ILensProfileCache
    {
        /// <summary>
        /// Fallback profile returned when nothing is cached; Media3D is an alias for Vector3D.
        /// </summary>
        private static readonly Media3D DefaultLensProfile = new Media3D(-43.9707, 29.1485, 715.7322);
        private readonly ILensParamService lensParamService;

        public LensProfileCache(
            ILensParamService lensParamService,
            ICameraService cameraService)
            : base(cameraService)
        {
            this.lensParamService = lensParamService;
        }

        public Task<Vector3D> GetLensProfilesAsync(string serial)
        {
            return GetCachedValueAsync(serial);
        }

        protected override async Task PerformRefreshAsync(Camera camera)
        {
            // Each handled path below sets a value again, but an exception that is not a
            // VapixException leaves the entry invalidated.
            InvalidateCachedValue(camera.SerialNumber);

            try
            {
                Vector3D lensProfile = await this.lensParamService.GetLensParamAsync(camera, System.Threading.CancellationToken.None);

                UpdateCachedValue(camera.SerialNumber, lensProfile);
            }
            catch (VapixProtocolException exception)
            {
                Log.Debug($"Lens profile not supported for {camera}, {exception}");
                SetLastCachedValueOrDefault(camera.SerialNumber);
            }
            catch (VapixException exception)
            {
                Log.Warn($"Could not get lens profile for {camera}, {exception}");
                SetLastCachedValueOrDefault(camera.SerialNumber);
                // Rethrown only after the entry is restored, so readers still get a value while
                // the caller sees the failure.
                throw;
            }
        }

        protected override Media3D GetDefaultValue()
        {
            return DefaultLensProfile;
        }
    }
}
