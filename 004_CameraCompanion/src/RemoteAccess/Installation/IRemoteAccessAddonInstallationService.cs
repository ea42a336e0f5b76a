/*
 * Contract for installing and configuring the bundled Remote Access add-on on a device, with an
 * overload that accepts the device's known installed add-ons. It also configures an add-on that is
 * already installed and returns a detailed installation result.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix.Addon;
using CameraCompanion.Devices;

namespace CameraCompanion.RemoteAccess.Installation
{
    internal interface IRemoteAccessAddonInstallationService
    {
        Task<bool> InstallAndConfigureBundledRemoteAccessAsync(Device nvrDevice, CancellationToken ct);
        
        Task<bool> InstallAndConfigureBundledRemoteAccessAsync(Device nvrDevice, IEnumerable<Addon> installedAddons, CancellationToken ct);

        Task<RemoteAccessInstallationResult> ConfigureAlreadyInstalledRemoteAccessAsync(Device nvrDevice, CancellationToken ct);
    }
}
