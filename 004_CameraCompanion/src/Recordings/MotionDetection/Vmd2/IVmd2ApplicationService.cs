using System.Threading.Tasks;
using Axis.Vapix;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Applications;
using System.Threading;

namespace CameraCompanion.Recordings.MotionDetection.Vmd2
{
    /// <summary>
    /// The Vmd2 application service, used  for retrieving the vmd2 configuration.
    /// </summary>
    public interface IVmd2ApplicationService : ICameraApplicationService
    {
        /// <summary>
        /// Retrieve the configuration of the vmd2.
        /// </summary>
        Task<Vmd2Configuration> GetConfigurationAsync(Device device, CancellationToken ct);

    }
}
