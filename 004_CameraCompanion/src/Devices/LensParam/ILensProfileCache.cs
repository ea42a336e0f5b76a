using System.Threading.Tasks;
using System.Windows.Media.Media3D;
using CameraCompanion.Configuration.Caching.Manual;

namespace CameraCompanion.Devices.LensParam
{
    /// <summary>
    /// Lens profiles are kept per serial and refreshed manually through IManuallyRefreshedCachePlugin.
    /// </summary>
    internal interface ILensProfileCache : IManuallyRefreshedCachePlugin
    {
        Task<Vector3D> GetLensProfilesAsync(string serial);
    }
}
