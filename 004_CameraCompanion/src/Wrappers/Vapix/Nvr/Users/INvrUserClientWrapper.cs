using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.UserOperations;

namespace CameraCompanion.Wrappers.Vapix.Nvr.Users
{
    /// <summary>
    /// Client that wraps calls for users on NVR
    /// </summary>
    public interface INvrUserClientWrapper
    {
        /// <summary>
        /// Get list of users
        /// </summary>
        /// <param name="device">target device</param>
        /// <param name="ct">cancellation token</param>
        /// <returns>list of user names</returns>
        Task<IReadOnlyList<string>> ListUsersAsync(Device device, CancellationToken ct);

        /// <summary>
        /// Create user
        /// </summary>
        /// <param name="device">target device</param>
        /// <param name="user">new user to create</param>
        /// <param name="ct">cancellation token</param>
        Task CreateUserAsync(Device device, NvrUser user, CancellationToken ct);

        /// <summary>
        /// Update user parameters, for example password
        /// </summary>
        /// <param name="device">target device</param>
        /// <param name="user">user to update</param>
        /// <param name="ct">cancellation token</param>
        Task UpdateUserAsync(Device device, NvrUser user, CancellationToken ct);

        /// <summary>
        /// Delete user by user name
        /// </summary>
        /// <param name="device">target device</param>
        /// <param name="userName">user name</param>
        /// <param name="ct">cancellation token</param>
        Task DeleteUserAsync(Device device, string userName, CancellationToken ct);
    }
}
