/*
 * Declares a port state monitor that is observed for port states and is started per device and
 * port.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.IOPorts
{
    public interface IPortStateMonitor : IObservable<PortState>, IDisposable
    {
        Task StartAsync(Device device, int portIndex, CancellationToken ct);
    }
}
