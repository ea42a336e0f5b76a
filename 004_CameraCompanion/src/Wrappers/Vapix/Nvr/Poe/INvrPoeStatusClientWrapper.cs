/*
 * Contract for retrieving the status of each PoE port on an NVR device, returned as a sequence of
 * PortStatus values.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix.Nvr.Poe;
using CameraCompanion.Devices;

namespace CameraCompanion.Wrappers.Vapix.Nvr.Poe
{
    public interface INvrPoeStatusClientWrapper
    {
        Task<IEnumerable<PortStatus>> GetPortStatusListAsync(Device device, CancellationToken ct);
    }
}
