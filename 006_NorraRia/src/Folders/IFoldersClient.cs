/*
 * Asynchronous folder operations: read one folder, the user's folders, the root folders or a
 * folder's subfolders; create, update and delete folders; and list or add roles on a folder. Each
 * call returns a Task of Response, with a parsed payload where one is expected.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace NorraRia.Folders
{
	public interface IFoldersClient
	{
		Task<Response<FolderDto>> GetFolderAsync(string id, CancellationToken ct);

		Task<Response<IReadOnlyList<FolderDto>>> GetFoldersAsync(CancellationToken ct);

		Task<Response<FolderDto>> CreateFolderAsync(string name, string parentId, CancellationToken ct);

		Task<Response<IReadOnlyList<FolderDto>>> GetRootFoldersAsync(CancellationToken ct);

		/// <summary>
		/// recursive comes after the token because an optional parameter must come last, and it
		/// defaults to false.
		/// </summary>
		Task<Response<IReadOnlyList<FolderDto>>> GetFoldersInFolderAsync(string id, CancellationToken ct, bool recursive = false);

		Task<Response<FolderDto>> UpdateFolderAsync(string id, string name, string parentId, CancellationToken ct);

		Task<Response> DeleteFolderAsync(string folderId, CancellationToken ct);

		Task<Response<IReadOnlyList<RoleDto>>> GetRolesAsync(string folderId, CancellationToken ct);

		Task<Response> AddRoleInFolderAsync(string folderId, string roleId, CancellationToken ct);
	}
}
