using System;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices;

namespace CameraCompanion.RemoteAccess.Installation.Acap
{
    /// <summary>
    /// Interface to support acap connection operations
    /// </summary>
    public interface IAcapConnectionService
    {
        /// <summary>
        /// Validate the connection to camera
        /// </summary>
        /// <param name="device">The camera device to validate connection</param>
        /// <param name="ct">A cancellation token that can be used to cancel the task</param>
        Task<bool> TestConnectivityAsync(Device device, CancellationToken ct);

        /// <summary>
        /// Validate the connection to camera
        /// </summary>
        /// <param name="device">The camera device to validate connection</param>
        /// <param name="ct">A cancellation token that can be used to cancel the task</param>
        /// <param name="timeout"> Timeout to validate the connection</param>
        Task<bool> TestConnectivityAsync(Device device, CancellationToken ct, TimeSpan timeout);
    }
}
