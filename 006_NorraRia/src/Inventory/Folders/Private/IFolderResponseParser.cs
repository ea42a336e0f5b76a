using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace NorraRia.Inventory.Folders.Private
{
    /// <summary>
    ///     Interface for parser that parses jsons content into responses
    /// </summary>
    internal interface IFolderResponseParser
    {
        /// <summary>
        ///     Parse get folder content
        /// </summary>
        /// <param name="content">The json content</param>
        /// <returns>
        ///     Response containing the folder or null if the response is not successful
        /// </returns>
        Response<FolderDto> ParseGetFolderResponse(string content);

        /// <summary>
        ///     Parse get folders content
        /// </summary>
        /// <param name="content">The json content</param>
        /// <returns>
        ///     Response containing the list of folders or null if the response is not successful
        /// </returns>
        Response<IReadOnlyList<FolderDto>> ParseGetFoldersResponse(string content);

        /// <summary>
        ///     Parse create folder content
        /// </summary>
        /// <param name="content">The json content</param>
        /// <returns>
        ///     Response containing the created folder or null if the response is not successful
        /// </returns>
        Response<FolderDto> ParseCreateFolderResponse(string content);

        /// <summary>
        ///     Parse get root folders content
        /// </summary>
        /// <param name="content">The json content</param>
        /// <returns>
        ///     Response containing the list of root folders or null if the response is not successful
        /// </returns>
        Response<IReadOnlyList<FolderDto>> ParseGetRootFoldersResponse(string content);

        /// <summary>
        ///     Parse get folders from folder content
        /// </summary>
        /// <param name="content">The json content</param>
        /// <returns>
        ///     Response containing the list of folders or null if the response is not successful
        /// </returns>
        Response<IReadOnlyList<FolderDto>> ParseGetFoldersFromFolderResponse(string content);

        /// <summary>
        ///     Parse update folder content
        /// </summary>
        /// <param name="content">The json content</param>
        /// <returns>
        ///     Response containing the updated folder or null if the response is not successful
        /// </returns>
        Response<FolderDto> ParseUpdateFolderResponse(string content);
    }
}
