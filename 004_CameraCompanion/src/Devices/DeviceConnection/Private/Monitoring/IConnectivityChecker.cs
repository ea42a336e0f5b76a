/*
 * Contract for starting periodic connectivity checks at an interval, checking one device on
 * demand, and cancelling a device's check.
 */
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.DeviceConnection.Private.Monitoring
{
    internal interface IConnectivityChecker
    {
        Task StartAutomaticChecksAsync(System.TimeSpan interval, CancellationToken ct);
        Task CheckAsync(Device device, CancellationToken ct);
        void CancelCheckOnDevice(Device device);
    }
}
