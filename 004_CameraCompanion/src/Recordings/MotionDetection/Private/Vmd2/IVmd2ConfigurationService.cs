using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices;
using CameraCompanion.Recordings.MotionDetection.Vmd2;


namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd2
{
    /// <summary>
    /// This interface exposes the VMD 2 configuration, so that
    /// services depending on the vmd2 configuration can read
    /// and update it.
    /// </summary>
    internal interface IVmd2ConfigurationService
    {
        /// <summary>
        /// Retrieve the configuration of the vmd2.
        /// </summary>
        Task<Vmd2Configuration> GetConfigurationAsync(Device device, CancellationToken ct);

        /// <summary>
        /// Update the configuration of the vmd2.
        /// </summary>
        Task UpdateConfigurationAsync(Device device, Vmd2Configuration configuration, CancellationToken ct);
    }
}
