using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;

namespace CameraCompanion.Media.StreamProfiles
{
    /// <summary>
    /// Service responsible for the configuration of stream profiles for site companion. 
    /// Guaranteeds all camera stream profile requirements are met.
    /// </summary>
    public interface IStreamProfilesConfigurationService
    {
        /// <summary>
        /// Creates on the device the profiles the camera needs and does not yet have.
        /// </summary>
        Task InstallMissingProfilesAsync(Device onDevice, Camera camera, CancellationToken ct);
        /// <summary>
        /// Removes the camera's profiles from the device.
        /// </summary>
        Task RemoveStreamProfilesAsync(Device onDevice, Camera camera, CancellationToken ct);
    }
}
