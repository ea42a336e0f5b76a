using Axis.Core.DependencyInjection;
using Axis.Vapix.Parameters;
using CameraCompanion.Cameras;
using CameraCompanion.Configuration.Caching;
using CameraCompanion.Devices.TiltOrientations;
using Properties = Axis.Vapix.Parameters.Properties;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.TiltOrientations
{
    /// <summary>
    /// The members of <see cref="CameraCompanion.Devices.TiltOrientations.Private.TiltOrientationCache"/> that its callers use.
    /// </summary>
    public interface ITiltOrientationCache
    {
        Task<TiltOrientation> GetTiltOrientationAsync(CameraId cameraId);
    }
}
