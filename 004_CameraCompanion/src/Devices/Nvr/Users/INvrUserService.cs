/*
 * Manages user accounts on a recorder given as a Device: it lists user names and creates, updates
 * or deletes accounts.
 */
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix;
using Axis.Vapix.Users;

namespace CameraCompanion.Devices.Nvr.Users
{
    public interface INvrUserService
    {
        Task<IReadOnlyList<string>> ListUsersAsync(Device device, CancellationToken ct);
        /// <summary>
        /// primaryUserGroup comes after the token and is optional. When omitted it is
        /// default(PrimaryUserGroup).
        /// </summary>
        Task CreateUserAsync(Device device, NetworkCredential userCredential, UserGroup userGroup, CancellationToken ct, PrimaryUserGroup primaryUserGroup = default(PrimaryUserGroup));
        Task UpdateUserAsync(Device device, NetworkCredential userCredential, CancellationToken ct);
        /// <summary>
        /// Deletion needs only the user name, while create and update take a full credential.
        /// </summary>
        Task DeleteUserAsync(Device device, string userName, CancellationToken ct);
    }
}
