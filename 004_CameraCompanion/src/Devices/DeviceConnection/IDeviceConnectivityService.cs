/*
 * Declares two asynchronous checks of whether a device can be reached with the given credentials,
 * each returning a ConnectivityResult; the second is the long-timeout variant.
 */
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.DeviceConnection
{
    public interface IDeviceConnectivityService
    {
        Task<ConnectivityResult> CheckConnectivityAsync(DeviceConnectionInfo deviceConnection, NetworkCredential credentials, CancellationToken ct);
        Task<ConnectivityResult> CheckConnectivityLongTimeoutAsync(DeviceConnectionInfo deviceConnectionInfo, NetworkCredential credentials, CancellationToken ct);
    }
}
