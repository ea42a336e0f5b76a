using System.Collections.Generic;
using System.Threading.Tasks;
using CameraCompanion.Cameras;

namespace CameraCompanion.Media.StreamProfiles
{
    /// <summary>
    /// Cache to store and retrieve the available stream profiles or a camera.
    /// </summary>
    public interface IStreamProfilesCache
    {
        /// <summary>
        /// Returns the profiles available for one camera.
        /// </summary>
        Task<IEnumerable<StreamProfile>> GetStreamProfilesAsync(CameraId cameraId);
    }
}
