/*
 * Declares folder operations on NorraRia: listing all folders, creating one, updating a folder's
 * name and parent, and removing a folder by id.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.DependencyInjection;


namespace CameraCompanion.NorraRia.Folders
{
    public interface IFoldersService
    {
        Task<IReadOnlyList<Folder>> GetAllFoldersAsync(CancellationToken ct);
        /// <summary>
        /// ParentId is optional and defaults to null, and it comes after the token here, unlike
        /// UpdateFolderAsync, where it precedes it.
        /// </summary>
        Task<Folder> CreateFolderAsync(string name, CancellationToken ct, string parentId = null);
        Task<Folder> UpdateFolderAsync(string id, string name, string parentId, CancellationToken ct);
        Task<bool> RemoveFolderAsync(string id, CancellationToken ct);
    }
}
