using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;

namespace CameraCompanion.Media.StreamProfiles.Resolutions
{
    /// <summary>
    /// Gets and translates the resolution identifier that a camera resolution has to
    /// a width and a height.
    /// </summary>
    public interface IResolutionsService
    {
        /// <summary>
        /// Gets the resolutions offered by one video source.
        /// </summary>
        Task<IEnumerable<Resolution>> GetResolutionsAsync(VapixVideoSource vapixVideoSource, CancellationToken ct);

        /// <summary>
        /// Clears cached resolutions for every device except those given; null clears them all.
        /// </summary>
        Task ClearCacheExceptAsync(IEnumerable<Device> exceptions = null);

        /// <summary>
        /// Clears the cached resolutions of one device.
        /// </summary>
        Task ClearCacheAsync(Device device);

        /// <summary>
        /// Gets the resolutions offered by the camera.
        /// </summary>
        Task<IEnumerable<Resolution>> GetResolutionsAsync(Camera camera, CancellationToken ct);
    }
}
