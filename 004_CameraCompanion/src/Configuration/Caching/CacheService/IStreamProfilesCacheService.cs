/*
 * Declares asynchronous lookup of camera stream profiles, by camera id or by serial number,
 * returned as a read-only list.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CameraCompanion.Cameras;

namespace CameraCompanion.Configuration.Caching.CacheService
{
    internal interface IStreamProfilesCacheService
    {
        Task<IReadOnlyList<CameraStreamProfile>> GetStreamProfilesAsync(CameraId cameraId);

        Task<IReadOnlyList<CameraStreamProfile>> GetStreamProfilesAsync(string serialNumber);
    }
}
