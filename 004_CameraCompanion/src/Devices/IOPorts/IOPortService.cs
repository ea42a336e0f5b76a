/*
 * Declares an asynchronous, cancellable query returning a read-only list of IO ports for a device.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.IOPorts
{
    public interface IOPortService
    {
        Task<IReadOnlyList<IOPort>> GetIOPortsAsync(Device device, CancellationToken ct);
    }
}
