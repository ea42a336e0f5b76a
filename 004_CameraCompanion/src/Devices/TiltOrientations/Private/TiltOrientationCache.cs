/*
 * Caches a tilt orientation per camera id through the camera parameter cache base, using its own
 * TiltOrientationParser to turn camera parameters into a value.
 */
using System.Threading.Tasks;
using Axis.Core.DependencyInjection;
using Axis.Vapix.Parameters;
using CameraCompanion.Cameras;
using CameraCompanion.Configuration.Caching;
using CameraCompanion.Devices.TiltOrientations;
using Properties = Axis.Vapix.Parameters.Properties;

namespace CameraCompanion.Devices.TiltOrientations.Private
{
    [SingleInstance]
    internal class TiltOrientationCache : CameraParameterCacheBase<TiltOrientation>, ITiltOrientationCache
    {
        public TiltOrientationCache()
            : base(new TiltOrientationParser())
        {
        }

        public async Task<TiltOrientation> GetTiltOrientationAsync(CameraId cameraId)
        {
            return await GetCachedValueAsync(cameraId);
        }

        protected override TiltOrientation GetDefaultValue()
        {
            // NotApplicable is the default, the same value the parser returns when it cannot
            // settle on an orientation.
            return TiltOrientation.NotApplicable;
        }
    }
}
