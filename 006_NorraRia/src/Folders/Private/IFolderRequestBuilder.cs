/*
 * One method per folder operation, each returning a Request ready to send. FolderRequestBuilder
 * implements it, and FoldersClient receives it through its constructor and calls one method per
 * operation.
 */
using NorraRia.Common;

namespace NorraRia.Folders.Private
{
	internal interface IFolderRequestBuilder
    {
        Request BuildGetFolderRequest(string id);

        Request BuildGetFoldersRequest();

        Request BuildCreateFolderRequest(FolderToCreateDto folderDto);

        Request BuildGetRootFoldersRequest();

        /// <summary>
        /// recursive is sent as "True" or "False" in the recursive query parameter.
        /// </summary>
        Request BuildGetFoldersFromFolderRequest(string id, bool recursive);

        Request BuildUpdateFolderRequest(string id, FolderToUpdateDto folderDto);

        Request BuildDeleteFolderRequest(string folderId);

        Request BuildGetRolesRequest(string folderId);

        Request BuildAddRoleRequest(string folderId, RoleToAddDto roleToAdd);
    }
}
