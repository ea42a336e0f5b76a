/*
 * Adapts the addon installation plugin interface to the remote access installation service. It
 * checks its arguments and passes the device, the installed addon list and the cancellation token
 * straight through.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Vapix.Addon;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Applications.Addons;

namespace CameraCompanion.RemoteAccess.Installation.Addons.Private
{
    internal class RemoteAccessAddonInstallationPlugin : IAddonInstallationPlugin
    {
        private readonly IRemoteAccessAddonInstallationService remoteAccessAddonInstallationService;

        public RemoteAccessAddonInstallationPlugin(IRemoteAccessAddonInstallationService remoteAccessAddonInstallationService)
        {
            this.remoteAccessAddonInstallationService = remoteAccessAddonInstallationService;
        }

        public async Task InstallApplicationAsync(Device device, IEnumerable<Axis.Vapix.Addon.Addon> installedAddons, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            Parameter.RequiresNotNull(installedAddons, nameof(installedAddons));

            // Unlike the gateway plugin, this class does not compare versions itself; the install
            // decision is left entirely to the service.
            await remoteAccessAddonInstallationService.InstallAndConfigureBundledRemoteAccessAsync(device, installedAddons, ct);
        }
    }
}
