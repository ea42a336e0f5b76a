using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix;
using Axis.Vapix.Users;
using CameraCompanion.Devices;
using CameraCompanion.SecurityMode;

namespace CameraCompanion.Wrappers.Vapix.Users
{
    /// <summary>
    /// Users HTTP client wrapper.
    /// </summary>
    public interface IUsersClientWrapper
    {
        /// <summary>
        /// List all users.
        /// </summary>
        /// <param name="device">Target device.</param>
        /// <param name="ct"><see cref="CancellationToken"/>.</param>
        Task<IList<User>> ListAllUsersAsync(Device device, CancellationToken ct);


        /// <summary>
        /// Adds a new user.
        /// </summary>
        /// <param name="device">Target device.</param>
        /// <param name="newUser">User details.</param>
        /// <param name="ct"><see cref="CancellationToken"/>.</param>
        Task AddUserAsync(Device device, User newUser, CancellationToken ct);


        /// <summary>
        /// Adds a new user based on the supplied user credentials.
        /// </summary>
        /// <param name="device">Target device.</param>
        /// <param name="userCredential">User credentials.</param>
        /// <param name="userGroup">User group.</param>
        /// <param name="ct"><see cref="CancellationToken"/>.</param>
        /// <param name="primaryUserGroup">Primary user group, optional</param>
        Task AddUserAsync(Device device, NetworkCredential userCredential, UserGroup userGroup,
            CancellationToken ct, PrimaryUserGroup primaryUserGroup = PrimaryUserGroup.Unset);

        /// <summary>
        /// Adds default Root user with admin user group.
        /// </summary>
        /// <param name="device">Target device.</param>
        /// <param name="ct"><see cref="CancellationToken"/>.</param>
        Task AddDefaultRootUserAsync(Device device, CancellationToken ct);


        /// <summary>
        /// Adds default Root user with admin user group.
        /// </summary>
        /// <param name="address">device's address</param>
        /// <param name="securityModeInfo">SecurityModeInfo including secure no set password status</param>
        /// <param name="networkCredential">networkCredential supplying username and password to create.</param>
        /// <param name="ct">Platform timeout cancellation token.</param>
        Task AddDefaultRootUserAsync(string address,
            SecurityModeInfo securityModeInfo, NetworkCredential networkCredential, CancellationToken ct);


        /// <summary>
        /// Updates a password.
        /// </summary>
        /// <param name="device">Target device.</param>
        /// <param name="userName">Username.</param>
        /// <param name="password">Password.</param>
        /// <param name="ct"><see cref="CancellationToken"/>.</param>
        Task UpdatePasswordAsync(Device device, string userName, string password, CancellationToken ct);


        /// <summary>
        /// Updates password, PrimaryGroup or GetParams permission.
        /// </summary>
        /// <param name="device">Target device.</param>
        /// <param name="user">Membership information.</param>
        /// <param name="ct"><see cref="CancellationToken"/>.</param>
        Task UpdateUserAsync(Device device, User user, CancellationToken ct);


        /// <summary>
        /// Removes a user.
        /// </summary>
        /// <param name="device">Target device.</param>
        /// <param name="userName">User name.</param>
        /// <param name="ct"><see cref="CancellationToken"/>.</param>
        Task RemoveUserAsync(Device device, string userName, CancellationToken ct); 
    }
}
