/*
 * Turns folder-client calls into domain results. Each response goes through CheckForError, which
 * logs failures, and an error becomes an empty list, null or false instead of an exception.
 * Successful folder data is converted with FolderDtoConverter and role ids with RoleIdConverter.
 * Argument checks run before any request is sent.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NorraRia.Folders;
using Axis.Core.Contracts;
using CameraCompanion.NorraRia.Folders;
using CameraCompanion.Sites.Access.User;
using CameraCompanion.Wrappers.Connect.Private;
using Common.Extensions;

namespace CameraCompanion.Wrappers.Connect.Folders.Private
{
    internal class FoldersClientWrapper : ConnectClientWrapperBase, IFoldersClientWrapper
    {
        private readonly IFoldersClient foldersClient;

        public FoldersClientWrapper(IFoldersClient foldersClient)
        {
            this.foldersClient = foldersClient;
        }

        public async Task<IReadOnlyList<Folder>> GetAllFoldersAsync(CancellationToken ct)
        {
            var response = await this.foldersClient.GetFoldersAsync(ct);
            if (CheckForError(response))
            {
                // Failure gives an empty read-only list, so callers cannot tell "no folders" from
                // an error except through the log.
                return Enumerable.Empty<Folder>().ToReadOnlyList();
            }

            return response.Data.Select(FolderDtoConverter.ConvertFolder).ToReadOnlyList();
        }

        public async Task<Folder> CreateFolderAsync(string name, CancellationToken ct, string parentId = null)
        {
            Parameter.RequiresNotNullOrWhiteSpace(name);

            var response = await this.foldersClient.CreateFolderAsync(name, parentId, ct);
            if (CheckForError(response))
            {
                // Null signals failure; UpdateFolderAsync follows the same rule, and
                // ConnectSiteService's rename relies on it.
                return null;
            }

            return FolderDtoConverter.ConvertFolder(response.Data);
        }

        public async Task<Folder> UpdateFolderAsync(string id, string name, string parentId, CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(id);
            Parameter.RequiresNotNullOrWhiteSpace(name);

            var response = await this.foldersClient.UpdateFolderAsync(id, name, parentId, ct);
            if (CheckForError(response))
            {
                return null;
            }

            return FolderDtoConverter.ConvertFolder(response.Data);
        }

        public async Task<bool> RemoveFolderAsync(string id, CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(id);
            // Negates the error flag, so true means the delete succeeded.
            return !CheckForError(await this.foldersClient.DeleteFolderAsync(id, ct));
        }

        public async Task<IReadOnlyList<UserAccessLevel>> GetRolesInFolderAsync(string folderId, CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(folderId);
            
            var response = await this.foldersClient.GetRolesAsync(folderId, ct);
            if (CheckForError(response))
            {
                return  Enumerable.Empty<UserAccessLevel>().ToReadOnlyList();
            }

            // Role ids equal to the fixed string are dropped before conversion; other unrecognised
            // ids are kept as UserAccessLevel.Unknown. For the Administrator id plus an unlisted
            // id, the result is [Administrator, Unknown].
            return response.Data.Where(r => r.Id != "de9ead69-0abf-4185-9b63-f8f263736151").Select(r => r.Id).Select(RoleIdConverter.ToUserAccessLevel).ToReadOnlyList(); 
        }

        public async Task<bool> AddRoleInFolderAsync(string folderId, UserAccessLevel role, CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(folderId);

            // ToRoleId throws for any level other than Administrator, Operator or Viewer, so such
            // calls fail before a request is made.
            var roleId = RoleIdConverter.ToRoleId(role);
            return !CheckForError(await this.foldersClient.AddRoleInFolderAsync(folderId, roleId, ct));
        }
    }
}
