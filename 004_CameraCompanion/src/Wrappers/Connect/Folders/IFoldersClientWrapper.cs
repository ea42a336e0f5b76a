/*
 * Async, cancellable folder operations against the backend: list, create, update and remove
 * folders, and read or add access roles within one folder.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.NorraRia.Folders;
using CameraCompanion.Sites.Access.User;

namespace CameraCompanion.Wrappers.Connect.Folders
{
    public interface IFoldersClientWrapper
    {
        Task<IReadOnlyList<Folder>> GetAllFoldersAsync(CancellationToken ct);
        /// <summary>
        /// parentId is optional and comes after the token, so leaving it out passes null.
        /// </summary>
        Task<Folder> CreateFolderAsync(string name, CancellationToken ct, string parentId = null);
        Task<Folder> UpdateFolderAsync(string id, string name, string parentId, CancellationToken ct);
        Task<bool> RemoveFolderAsync(string id, CancellationToken ct);
        Task<IReadOnlyList<UserAccessLevel>> GetRolesInFolderAsync(string folderId, CancellationToken ct);
        Task<bool> AddRoleInFolderAsync(string folderId, UserAccessLevel role, CancellationToken ct);
    }
}
