using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.UserOperations
{
    /// <summary>
    /// Puts the site's admin user on a recorder and gives its root user the same password. Without
    /// a password given, the site password is used.
    /// </summary>
    public interface INvrUserInstallation
    {
        Task InstallAdminAndUpdateRootUserAsync(IReadOnlyList<Device> nvrDevices, string sitePassword);

        Task InstallAdminAndUpdateRootUserAsync(Device nvrDevice, CancellationToken ct, string newPassword = null);

        Task InstallAdminAndUpdateRootUserAsync(Device nvrDevice, string newPassword, CancellationToken ct);
    }
}
