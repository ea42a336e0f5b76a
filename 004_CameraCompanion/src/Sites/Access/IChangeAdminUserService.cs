/*
 * Installs an admin user with the given password on a VAPIX device; the call can be cancelled.
 */
using System.Threading.Tasks;
using Axis.Vapix;

namespace CameraCompanion.Sites.Access
{
    internal interface IChangeAdminUserService
    {
        Task InstallAdminUserAsync(VapixDevice vapixDevice, string password, System.Threading.CancellationToken ct);
    }
}
