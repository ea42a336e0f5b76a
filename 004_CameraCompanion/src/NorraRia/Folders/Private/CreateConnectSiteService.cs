/*
 * Creates a NorraRia folder for a new site, grants the Administrator role on it, and only then
 * registers it locally as the current site. Failure is reported as false rather than thrown. If
 * the role cannot be added, the folder is deleted again, so no folder is left behind without a
 * role.
 */
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using CameraCompanion.Sites;
using CameraCompanion.Sites.Access.User;
using CameraCompanion.Wrappers.Connect.Folders;
using JetBrains.Annotations;
using static Axis.Core.Logging.Log;

namespace CameraCompanion.NorraRia.Folders.Private
{
    internal class CreateConnectSiteService : ICreateConnectSiteService
    {
        private readonly IFoldersClientWrapper foldersClientWrapper;
        private readonly ISiteService siteService;
        private readonly IRoleService roleService;

        public CreateConnectSiteService([NotNull] IFoldersClientWrapper foldersClientWrapper, [NotNull] ISiteService siteService, [NotNull] IRoleService roleService)
        {
            this.foldersClientWrapper = foldersClientWrapper;
            this.siteService = siteService;
            this.roleService = roleService;
        }

        public async Task<bool> CreateSiteAsync(string siteName, CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(siteName);

            Folder folder = await foldersClientWrapper.CreateFolderAsync(siteName, ct);
            // A null folder means creation failed, and nothing else has been changed yet.
            if (folder == null)
            {
                return false;
            }

            if (!await roleService.AddRoleAsync(folder.Id, UserAccessLevel.Administrator, ct))
            {
                Warn($"Could not add role to folder: {folder.Name} - {folder.Id}.");
                // Rollback of the created folder; if the removal also fails, it is only logged and
                // the result is still false.
                if (!await foldersClientWrapper.RemoveFolderAsync(folder.Id, ct))
                {
                    Warn($"Could not remove folder: {folder.Name} - {folder.Id}.");
                }
                return false;
            }

            // The site is registered under the folder's returned name and id, and is made current
            // only after both remote steps have succeeded.
            siteService.CurrentSite = siteService.AddNewSite(folder.Name, folder.Id);

            return true;
        }
    }
}
