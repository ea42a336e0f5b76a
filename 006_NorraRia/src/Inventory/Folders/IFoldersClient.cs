using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace NorraRia.Inventory.Folders
{
    /// <summary>
    ///     Provides access to folders
    /// </summary>
    public interface IFoldersClient
    {
        /// <summary>
        ///     Get a specific folder in the user folder structure
        /// </summary>
        /// <param name="id">The id of the folder to find</param>
        /// <param name="ct">Cancellation token</param>
        /// <returns>
        ///     Response containing the folder dto if the endpoint returns a status
        ///     of <see cref="ResponseStatus.Ok"/>
        /// </returns>
        /// <seealso cref="FolderDto"/>
        Task<Response<FolderDto>> GetFolderAsync(string id, CancellationToken ct);

        /// <summary>
        ///     Get all folders in the user domain
        /// </summary>
        /// <param name="ct">Cancellation token</param>
        /// <returns>
        ///     Response containing all folders in the users domain
        ///     if the endpoint returns a status <see cref="ResponseStatus.Ok"/>
        /// </returns>
        /// <seealso cref="FolderDto"/>
        Task<Response<IReadOnlyList<FolderDto>>> GetFoldersAsync(CancellationToken ct);

        /// <summary>
        ///     Create a folder
        /// </summary>
        /// <param name="name">The name of the folder to be created</param>
        /// <param name="parentId">
        ///     The id of the parent folder in which this new folder should
        ///     reside or null if this folder is to be created in the root folder
        /// </param>
        /// <param name="ct">Cancellation token</param>
        /// <returns>
        ///     Response containing an indicator if the folder was successfully
        ///     created and in that case the details of the created folder
        /// </returns>
        /// <seealso cref="FolderDto"/>
        Task<Response<FolderDto>> CreateFolderAsync(string name, string parentId, CancellationToken ct);

        /// <summary>
        ///     Get the root folders in the user domain
        /// </summary>
        /// <param name="ct">Cancellation token</param>
        /// <returns>
        ///     Response containing a list of folders that resides in the root folder if the
        ///     endpoint returns a status of <see cref="ResponseStatus.Ok"/>
        /// </returns>
        /// <seealso cref="FolderDto"/>
        Task<Response<IReadOnlyList<FolderDto>>> GetRootFoldersAsync(CancellationToken ct);

        /// <summary>
        ///     Get folders residing in a specific folder
        /// </summary>
        /// <param name="id">The folder to search</param>
        /// <param name="ct">Cancellation token</param>
        /// <param name="recursive">Indicates whether to search recursively.
        /// e.g. if set to true, the search will look for folders in the supplied folder and all sub folders
        /// </param>
        /// <returns>
        ///     Response containing folders residing in the supplied folder
        ///     if the endpoint returns a status of <see cref="ResponseStatus.Ok"/>
        /// </returns>
        /// <seealso cref="FolderDto"/>
        Task<Response<IReadOnlyList<FolderDto>>> GetFoldersInFolderAsync(string id, CancellationToken ct, bool recursive = false);

        /// <summary>
        ///     Rename a folder and/or move it to one of the user's other folders
        /// </summary>
        /// <param name="id">The id of the folder to rename</param>
        /// <param name="name">The new name to be used</param>
        /// <param name="parentId">The new parent folder to be used</param>
        /// <param name="ct">Cancellation token</param>
        /// <returns>
        ///     Response containing a indicator if the operation succeeded
        /// </returns>
        Task<Response<FolderDto>> UpdateFolderAsync(string id, string name, string parentId, CancellationToken ct);

        /// <summary>
        ///     Delete a folder thereby unregistering it
        /// </summary>
        /// <param name="folderId">The id of the folder to remove</param>
        /// <param name="ct">Cancellation token</param>
        /// <returns>
        ///     Response containing an indication if the operation succeeded
        /// </returns>
        Task<Response> DeleteFolderAsync(string folderId, CancellationToken ct);
    }
}
