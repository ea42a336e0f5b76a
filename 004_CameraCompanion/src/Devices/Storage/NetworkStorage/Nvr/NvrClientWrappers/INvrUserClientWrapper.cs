/*
 * Declares user management on an NVR Device: listing user names as a read-only list, creating or
 * updating a user from an NvrUser, and deleting by user name, all cancellable.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.UserOperations;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.NvrClientWrappers
{
	public interface INvrUserClientWrapper
	{
		Task<IReadOnlyList<string>> ListUsersAsync(Device device, CancellationToken ct);
		Task CreateUserAsync(Device device, NvrUser user, CancellationToken ct);
		Task UpdateUserAsync(Device device, NvrUser user, CancellationToken ct);
		Task DeleteUserAsync(Device device, string userName, CancellationToken ct);
	}
}
