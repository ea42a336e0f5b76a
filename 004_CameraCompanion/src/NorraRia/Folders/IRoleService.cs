using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Sites.Access.User;

namespace CameraCompanion.NorraRia.Folders
{
	/// <summary>
	/// Service for managing roles within an NorraRia folder.
	/// </summary>
	public interface IRoleService
	{
		/// <summary>
		/// Get roles in folder identified by the folder id.
		/// </summary>
		/// <param name="folderId">The id of the folder to operate on.</param>
		/// <param name="ct">An optional cancellation token.</param>
		Task<IReadOnlyList<UserAccessLevel>> GetRolesAsync(string folderId, CancellationToken ct);

		/// <summary>
		/// Add a new role to the folder identified by the folder id.
		/// </summary>
		/// <param name="folderId">The id of the folder to operate on.</param>
		/// <param name="role">The role to add.</param>
		/// <param name="ct">An optional cancellation token.</param>
		Task<bool> AddRoleAsync(string folderId, UserAccessLevel role, CancellationToken ct);
	}
}
