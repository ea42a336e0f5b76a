/*
 * Declares the public lifecycle of the bundled addon on a Device: version comparison, install with
 * start, start, stop and uninstall.
 */
namespace CameraCompanion.RemoteAccess.Installation.Addons
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    using Devices;
    using Devices.Addons;

    public interface IRemoteAccessAddonService
    {
        Version BundledVersion { get; }

        Task<BundledVersionStatus> GetBundledVersionStatusAsync(
            Device device,
            CancellationToken ct);

        /// <summary>
        /// Install and start happen in one call; start and stop also report a bool, while
        /// UninstallAsync reports nothing.
        /// </summary>
        Task<bool> InstallAndStartBundledAddonAsync(
            Device device,
            CancellationToken ct);

        Task UninstallAsync(
            Device device,
            CancellationToken ct);

        Task<bool> StartAddonAsync(
            Device device,
            CancellationToken ct);

        Task<bool> StopAddonAsync(
            Device device,
            CancellationToken ct);
    }
}
