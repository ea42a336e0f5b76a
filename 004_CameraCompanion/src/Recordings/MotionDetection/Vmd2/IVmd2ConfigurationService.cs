/*
 * Public contract for reading a device's Vmd2Configuration and writing an updated one back. Both
 * calls are asynchronous and cancellable.
 */
using CameraCompanion.Devices;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Recordings.MotionDetection.Vmd2
{
    public interface IVmd2ConfigurationService
    {
        Task<Vmd2Configuration> GetConfigurationAsync(Device device, CancellationToken ct);
        Task UpdateConfigurationAsync(Device device, Vmd2Configuration configuration, CancellationToken ct);
    }
}
