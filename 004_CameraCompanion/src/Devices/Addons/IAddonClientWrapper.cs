namespace CameraCompanion.Devices.Addons
{
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Vapix.Addon;

    /// <summary>
    /// Interface for wrapping <see cref="IAddonClient"/> and adding extra functionality.
    /// </summary>
    public interface IAddonClientWrapper
    {
        /// <summary>
        /// Lists all installed add-ons.
        /// </summary>
        /// <param name="device">Device.</param>
        /// <param name="ct">Cancellation token.</param>
        /// <returns>Installed add-ons.</returns>
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", Justification = "Is spelled correctly")]
        Task<IEnumerable<Addon>> ListInstalledAddonsAsync(Device device, CancellationToken ct);

        /// <summary>
        /// Installs the specified add-on.
        /// </summary>
        /// <param name="device">Device.</param>
        /// <param name="filePath">File path of add-on to install.</param>
        /// <param name="ct">Cancellation token.</param>
        /// <returns>Task.</returns>
        Task InstallAsync(Device device, string filePath, CancellationToken ct);

        /// <summary>
        /// Installs and starts the given add-on through a remote upgrade method, then waits a few seconds so the add-on is updated before the device is rebooted.
        /// </summary>
        /// <param name="device">Device</param>
        /// <param name="filePath">Path to the add-on</param>
        /// <param name="ct">Cancellation token</param>
        /// <returns>Task</returns>
        Task InstallRemoteAsync(Device device, string filePath, CancellationToken ct);

        /// <summary>
        /// Uninstalls the specified add-on.
        /// </summary>
        /// <param name="device">Device.</param>
        /// <param name="id">Id of add-on to uninstall.</param>
        /// <param name="ct">Cancellation token.</param>
        /// <returns>Task.</returns>
        Task UninstallAsync(Device device, string id, CancellationToken ct);

        /// <summary>
        /// Starts the specified add-on.
        /// </summary>
        /// <param name="device">Device.</param>
        /// <param name="id">Id of add-on to start.</param>
        /// <param name="ct">Cancellation token.</param>
        /// <returns>Task.</returns>
        Task StartAsync(Device device, string id, CancellationToken ct);

        /// <summary>
        /// Stops the specified add-on.
        /// </summary>
        /// <param name="device">Device.</param>
        /// <param name="id">Id of add-on to stop.</param>
        /// <param name="ct">Cancellation token.</param>
        /// <returns>Task.</returns>
        Task StopAsync(Device device, string id, CancellationToken ct);
    }
}
