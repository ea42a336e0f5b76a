/*
 * Looks up a device's AcapCharacteristics asynchronously, with cancellation.
 */
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices.Chipset;

namespace CameraCompanion.Devices.Applications
{
    public interface IAcapCharacteristicsLookup
    {
        Task<AcapCharacteristics> GetAcapCharacteristicsAsync(Device device, CancellationToken ct);
    }
}
