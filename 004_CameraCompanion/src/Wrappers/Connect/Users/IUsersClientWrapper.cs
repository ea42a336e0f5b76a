using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.NorraRia.Users;
using CameraCompanion.Sites.Access.User;

namespace CameraCompanion.Wrappers.Connect.Users
{
    internal interface IUsersClientWrapper
    {
        Task<IReadOnlyList<NorraRiaUser>> GetCollaboratorsAsync(CancellationToken ct);
        Task<NorraRiaUser> InviteUserAsync(string email, UserAccessLevel accessLevel, CancellationToken ct);
        /// <summary>
        /// Grants access to the user with this hid; the result reports success.
        /// </summary>
        Task<bool> GrantUserAccessAsync(string hid, CancellationToken ct);
        /// <summary>
        /// Restricts access for the user with this hid; the result reports success.
        /// </summary>
        Task<bool> RestrictUserAccessAsync(string hid, CancellationToken ct);
        /// <summary>
        /// Lists the collaborators that have access to a folder.
        /// </summary>
        Task<IReadOnlyList<Collaborator>> GetCollaboratorsWithAccessToFolderAsync(CancellationToken ct);
        Task<NorraRiaUser> GetCurrentUserAsync(CancellationToken ct);

        /// <summary>
        /// Get contacts associated with Cfp user account
        /// </summary>
        /// <param name="ct">CancellationToken</param>
        /// <returns>List of contacts</returns>
        Task<IReadOnlyList<NorraRiaUser>> GetContactsAsync(CancellationToken ct);

        /// <summary>
        /// Remove pending invitation 
        /// </summary>
        /// <param name="hid">User id</param>
        /// <param name="ct">CancellationToken</param>
        /// <returns>Status of removal</returns>
        Task<bool> RemovePendingInvitationAsync(string hid, CancellationToken ct);
    }
}
