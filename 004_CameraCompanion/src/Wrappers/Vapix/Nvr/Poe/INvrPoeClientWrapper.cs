using Axis.Vapix.Nvr.Poe;
using CameraCompanion.Devices;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Wrappers.Vapix.Nvr.Poe
{
    /// <summary>
    /// NVR PoE client wrapper.
    /// </summary>
    public interface INvrPoeClientWrapper
    {
        /// <summary>
        /// Gets the power status of each PoE port on an NVR.
        /// </summary>
        Task<IEnumerable<PortStatus>> GetPortStatusListAsync(Device device, CancellationToken ct);

        /// <summary>
        /// Sets PoE port mode.
        /// </summary>
        Task SetPortModeAsync(Device device, uint port, bool mode, CancellationToken ct);
    }
}
