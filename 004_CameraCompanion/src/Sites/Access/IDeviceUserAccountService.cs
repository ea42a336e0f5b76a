/*
 * Declares account changes on a device: installing an admin and updating the root user with one
 * password, or adding or updating a user in a user group.
 */
using Axis.Vapix;
using Axis.Vapix.Users;
using CameraCompanion.Devices;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Sites.Access {
    internal interface IDeviceUserAccountService {
        Task InstallAdminAndUpdateRootUserAsync(Device device, string password, CancellationToken ct);
        Task AddOrUpdateUserAsync(Device device, NetworkCredential credentials, UserGroup userGroup, CancellationToken ct);
    }
}
