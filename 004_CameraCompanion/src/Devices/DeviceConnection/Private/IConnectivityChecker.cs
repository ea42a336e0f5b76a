using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.DeviceConnection.Private
{
    /// <summary>
    /// Serial-number based checker that CheckerThread and ConnectionStatusService call
    /// (extracted from ConnectivityChecker).
    /// </summary>
    internal interface IConnectivityChecker
    {
        Task<ConnectionStatus> CheckAsync(string serialNumber, CancellationToken ct);
        void CancelCheckOnDevice(string device);
        Task<ConnectionStatus> TryCheckAsync(string serialNumber, CancellationToken ct);
    }
}
