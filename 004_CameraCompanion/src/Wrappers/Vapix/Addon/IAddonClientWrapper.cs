using Axis.Vapix.Addon;
using CameraCompanion.Devices;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Wrappers.Vapix.Addon
{
    /// <summary>
    /// Add on HTTP client wrapper.
    /// </summary>
    public interface IAddonClientWrapper
    {
        /// <summary>
        /// List add-ons installed on a device.
        /// </summary>
        Task<IEnumerable<Axis.Vapix.Addon.Addon>> ListInstalledAddonsAsync(Device device, CancellationToken ct);
        
        /// <summary>
        /// Installs an add-on on the device.
        /// </summary>
        Task InstallAsync(Device device, string filePath, CancellationToken ct);

        /// <summary>
        /// Installs an add-on on the device from a remote location.
        /// </summary>
        Task InstallRemoteAsync(Device device, string filePath, CancellationToken ct);

        /// <summary>
        /// Uninstall an add-on.
        /// </summary>
        /// <remarks>
        /// If the plugin is running when the call is made it will stop before it is uninstalled.
        /// </remarks>
        Task UninstallAsync(Device device, string id, CancellationToken ct);

        /// <summary>
        /// Start a add-on if it's stopped.
        /// </summary>
        Task StartAsync(Device device, string id, CancellationToken ct);

        /// <summary>
        /// Stop an add-on if it's running.
        /// </summary>
        Task StopAsync(Device device, string id, CancellationToken ct);
    }
}
