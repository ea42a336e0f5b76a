/*
 * Manually refreshed cache that returns lens profile data as a three-component vector for a camera
 * serial number.
 */
using System.Threading.Tasks;
using CameraCompanion.Configuration.Caching;
using System.Windows.Media.Media3D;

namespace CameraCompanion.Devices
{
    internal interface ILensProfileCache : IManuallyRefreshedCache
    {
        Task<Vector3D> GetLensProfilesAsync(string serial);
    }
}
