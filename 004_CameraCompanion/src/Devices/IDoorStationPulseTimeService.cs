/*
 * Sets a device's pulse time parameter from a TimeSpan, cancellably, returning success as a bool.
 */
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix.Param;

namespace CameraCompanion.Devices
{
    internal interface IDoorStationPulseTimeService
    {
        Task<bool> SetPulseTimeParameterAsync(Device device, System.TimeSpan pulseTime, CancellationToken ct);
    }
}
