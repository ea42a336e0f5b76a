/*
 * Manages user accounts on an NVR: it lists user names, creates or updates a user from an NvrUser,
 * and deletes a user by name. Every call takes a cancellation token.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix;
using Axis.Vapix.Nvr.Users;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.UserOperations;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.NvrClientWrappers
{
	public interface INvrUserService
	{
		Task<IReadOnlyList<string>> ListUsersAsync(Device device, CancellationToken ct);
		Task CreateUserAsync(Device device, NvrUser user, CancellationToken ct);
		Task UpdateUserAsync(Device device, NvrUser user, CancellationToken ct);
		Task DeleteUserAsync(Device device, string userName, CancellationToken ct);
	}
}
