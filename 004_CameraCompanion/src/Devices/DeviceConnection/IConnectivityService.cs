/*
 * Checks connectivity for a Device by product type, or for a serial number with explicit
 * connection info and credentials, and checks whether an Nvr can be reached remotely.
 */
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices.ProductInfo;

namespace CameraCompanion.Devices.DeviceConnection
{
    public interface IConnectivityService
    {
        Task<ConnectivityResult> CheckConnectivityAsync(ProductType productType, Device device, CancellationToken ct);
        Task<ConnectivityResult> CheckConnectivityAsync(string serialNumber, ConnectionInfo connectionInfo, System.Net.NetworkCredential credentials, CancellationToken ct, System.TimeSpan? timeout = null);
        Task<bool> CanConnectToNvrRemotelyAsync(Device device, CancellationToken ct);
    }
}
