/*
 * Installs an application on a device, given the addons already installed, asynchronously and
 * cancellably.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix.Addon;

namespace CameraCompanion.Devices.Applications.Addons
{
    public interface IAddonInstallationPlugin
    {
        Task InstallApplicationAsync(Device device, IEnumerable<Addon> installedAddons, CancellationToken ct);
    }
}
