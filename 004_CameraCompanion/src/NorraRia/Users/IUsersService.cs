/*
 * Declares user operations on NorraRia: listing collaborators, contacts and users with folder
 * access, inviting by email, granting or restricting access, reading the current user and removing
 * pending invitations.
 */
using Axis.Core.DependencyInjection;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;


namespace CameraCompanion.NorraRia.Users
{
    internal interface IUsersService
    {
        Task<IReadOnlyList<NorraRiaUser>> GetCollaboratorsAsync(CancellationToken ct);
        Task<NorraRiaUser> InviteUserAsync(string email, CancellationToken ct);
        /// <summary>
        /// Grant, restrict and pending-invitation removal identify the user by hid and report the
        /// outcome as a bool.
        /// </summary>
        Task<bool> GrantUserAccessAsync(string hid, CancellationToken ct);
        Task<bool> RestrictUserAccessAsync(string hid, CancellationToken ct);
        /// <summary>
        /// Takes no folder argument, only a cancellation token.
        /// </summary>
        Task<IReadOnlyList<NorraRiaUser>> GetUsersWithAccessToFolderAsync(CancellationToken ct);
        Task<NorraRiaUser> GetCurrentUserAsync(CancellationToken ct);
        Task<IReadOnlyList<NorraRiaUser>> GetContactsAsync(CancellationToken ct);
        Task<bool> RemovePendingInvitationAsync(string hid, CancellationToken ct);
    }
}
