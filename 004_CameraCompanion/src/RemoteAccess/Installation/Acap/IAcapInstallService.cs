using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices;

namespace CameraCompanion.RemoteAccess.Installation.Acap
{
    /// <summary>
    /// Interface to support acap ap installation operations
    /// </summary>
    public interface IAcapInstallService
    {
        /// <summary>
        /// Installs and configures RemoteAccess ACAP on a specific camera device
        /// </summary>
        /// <param name="device">The camera device</param>
        /// <param name="ct">A cancellation token that can be used to cancel the task</param>
        /// <returns>A <see cref="RemoteAccessInstallationResult"/> instance awaitable</returns>
        Task<RemoteAccessInstallationResult> InstallAndConfigureAsync(Device device, CancellationToken ct);

        /// <summary>
        /// Installs RemoteAccess ACAP on a specific camera
        /// </summary>
        /// <param name="device">The camera device</param>
        /// <param name="ct">A cancellation token that can be used to cancel the task</param>
        /// <returns>A <see cref="RemoteAccessInstallationResult"/> instance awaitable</returns>
        Task<RemoteAccessInstallationResult> InstallAcapAsync(Device device, CancellationToken ct);

        /// <summary>
        /// Configures RemoteAccess ACAP based on the camera context
        /// </summary>
        /// <param name="device">The camera device</param>
        /// <param name="ct">A cancellation token that can be used to cancel the task</param>
        /// <returns>A <see cref="RemoteAccessInstallationResult"/> instance awaitable</returns>
        Task<RemoteAccessInstallationResult> ConfigureAcapAsync(Device device, CancellationToken ct);

        /// <summary>
        /// Reinstalls RemoteAccess on the camera
        /// </summary>
        /// <param name="device">The local camera device</param>
        /// <param name="password">The root password</param>
        /// <param name="ct">A cancellation token that can be used to cancel the task</param>
        /// <returns>A <see cref="RemoteAccessInstallationResult"/> instance awaitable</returns>
        Task<RemoteAccessInstallationResult> ReinstallAcapAsync(Device device, string password, CancellationToken ct);
    }
}
