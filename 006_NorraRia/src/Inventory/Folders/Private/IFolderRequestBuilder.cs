using NorraRia.Common;

namespace NorraRia.Inventory.Folders.Private
{
    /// <summary>
    ///     Interface for classes that build requests for using folder endpoints
    /// </summary>
    internal interface IFolderRequestBuilder
    {
        /// <summary>
        ///     Build a request to get a specific folder
        /// </summary>
        /// <param name="id">The folder id to get</param>
        /// <returns>The built request</returns>
        Request BuildGetFolderRequest(string id);

        /// <summary>
        ///     Build a request to get all folders
        /// </summary>
        /// <returns>The built request</returns>
        Request BuildGetFoldersRequest();

        /// <summary>
        /// Build a request to create a folder
        /// </summary>
        /// <param name="folderDto">The folder to create</param>
        /// <returns>The built request</returns>
        Request BuildCreateFolderRequest(FolderToCreateDto folderDto);

        /// <summary>
        ///     Build a request to get the root folders
        /// </summary>
        /// <returns>The built request</returns>
        Request BuildGetRootFoldersRequest();

        /// <summary>
        ///     Build a request to get folders residing within a specific folder
        /// </summary>
        /// <param name="id">The folder id of the folder in which to search</param>
        /// <param name="recursive">Whether to search recursively</param>
        /// <returns>The built request</returns>
        Request BuildGetFoldersFromFolderRequest(string id, bool recursive);

        /// <summary>
        ///     Build a request to update a folder
        /// </summary>
        /// <param name="id">The id of the folder to update</param>
        /// <param name="folderDto">Containing the information to update</param>
        /// <returns>The built request</returns>
        Request BuildUpdateFolderRequest(string id, FolderToUpdateDto folderDto);

        /// <summary>
        ///     Build a request to remove a folder
        /// </summary>
        /// <param name="folderId">The id of the folder to remove</param>
        /// <returns>The built request</returns>
        Request BuildDeleteFolderRequest(string folderId);
    }
}
