using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices.DeviceConnection;

namespace CameraCompanion.LogIn
{
    /// <summary>
    /// Service responsible for logging in to devices.
    /// </summary>
    public interface IDeviceLogInService
    {
        /// <summary>
        /// Try to log in to a device.
        /// </summary>
        /// <param name="connectionInfo">The connection information to use in connecting.</param>
        /// <param name="password">The password to use in connecting. This may be differ from what is in the connection info.</param>
        /// <param name="ct">The cancellation token.</param>
        /// <returns>The connection to use to connect to the device.</returns>
        Task<DeviceLogInResultBase> TryLogInAsync(LogInConnectionInfo connectionInfo, string password, CancellationToken ct);

        /// <summary>
        /// Logs in to a device reached remotely rather than through a local connection info. It
        /// returns a result on failure instead of throwing.
        /// </summary>
        Task<DeviceLogInResultBase> TryRemoteLogInAsync(LogInDevice logInDevice, string password, CancellationToken ct);
    }
}
