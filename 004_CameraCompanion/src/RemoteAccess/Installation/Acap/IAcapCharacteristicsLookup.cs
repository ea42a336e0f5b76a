/*
 * Contract for finding a device's architecture-specific remote access characteristics
 * asynchronously, with cancellation support.
 */
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices;

namespace CameraCompanion.RemoteAccess.Installation.Acap
{
    public interface IAcapCharacteristicsLookup
    {
        Task<AcapCharacteristics> GetAcapCharacteristicsAsync(Device device, CancellationToken ct);
    }
}
