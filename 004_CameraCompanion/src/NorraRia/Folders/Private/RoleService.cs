/*
 * Thin role access for folders. Each method checks that the folder id is not blank and then
 * returns the folder client wrapper's task directly, without awaiting it or changing the result.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using CameraCompanion.Sites.Access.User;
using CameraCompanion.Wrappers.Connect.Folders;
using JetBrains.Annotations;

namespace CameraCompanion.NorraRia.Folders.Private
{
    internal class RoleService : IRoleService
    {
        private readonly IFoldersClientWrapper foldersClientWrapper;

        public RoleService([NotNull] IFoldersClientWrapper foldersClientWrapper)
        {
            this.foldersClientWrapper = foldersClientWrapper;
        }

        public Task<IReadOnlyList<UserAccessLevel>> GetRolesAsync(string folderId, CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(folderId);

            return foldersClientWrapper.GetRolesInFolderAsync(folderId, ct);
        }

        public Task<bool> AddRoleAsync(string folderId, UserAccessLevel role, CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(folderId);

            // The bool comes straight from the wrapper. CreateConnectSiteService treats false as
            // the signal to remove the folder.
            return foldersClientWrapper.AddRoleInFolderAsync(folderId, role, ct);
        }
    }
}
