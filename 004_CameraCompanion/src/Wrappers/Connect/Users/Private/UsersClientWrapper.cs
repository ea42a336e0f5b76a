/*
 * Adapts the users client into the program's user API. It turns response DTOs into NorraRiaUser or
 * Collaborator objects and returns null or false when CheckForError reports an error. Calls about
 * folder access take the folder id from the current site's InternetId at call time, so they act on
 * whichever site ISiteService reports as current. Role ids pass through RoleIdConverter in both
 * directions: access levels become role ids when inviting, and a collaborator's role ids are
 * mapped back and reduced to one access level.
 */
using System.Collections.Generic;
using System.Linq;
using NorraRia.Users;
using Axis.Core.Contracts;
using CameraCompanion.NorraRia.Users;
using CameraCompanion.Sites;
using CameraCompanion.Sites.Access.User;
using CameraCompanion.Wrappers.Connect.Folders.Private;
using CameraCompanion.Wrappers.Connect.Private;
using Common.Extensions;

namespace CameraCompanion.Wrappers.Connect.Users.Private
{
    using NorraRia = global::NorraRia;

    using System.Threading.Tasks;
    using UserAccessLevel = Sites.Access.User.UserAccessLevel;

    internal class UsersClientWrapper : ConnectClientWrapperBase, IUsersClientWrapper
    {
        private readonly IUsersClient usersClient;
        private readonly ISiteService siteService;

        public UsersClientWrapper(IUsersClient usersClient, ISiteService siteService)
        {
            this.usersClient = usersClient;
            this.siteService = siteService;
        }

        /// <summary>
        /// Returns null on error, so callers must tell a failure apart from an empty list.
        /// </summary>
        public async Task<IReadOnlyList<NorraRiaUser>> GetCollaboratorsAsync(System.Threading.CancellationToken ct)
        {
            NorraRia.Response<IReadOnlyList<UserResponseDto>> response = await usersClient.GetCollaboratorsAsync(ct);
            if (CheckForError(response, nameof(this.GetCollaboratorsAsync)))
            {
                return null;
            }
            // Entries are converted as received; unlike GetContactsAsync, this method does not
            // filter out null entries.
            return ConvertUserDtosToUsers(response.Data).ToReadOnlyList();
        }

        public async Task<IReadOnlyList<NorraRiaUser>> GetContactsAsync(System.Threading.CancellationToken ct)
        {
            NorraRia.Response<IReadOnlyList<UserResponseDto>> response = await usersClient.GetContactsAsync(ct);
            if (CheckForError(response, nameof(this.GetContactsAsync)))
            {
                return null;
            }
            // Null entries are dropped before conversion because ConvertUserDtoToUser reads fields
            // of each DTO.
            return ConvertUserDtosToUsers(response.Data.Where(d => d != null)).ToReadOnlyList();
        }

        public async Task<IReadOnlyList<Collaborator>> GetCollaboratorsWithAccessToFolderAsync(System.Threading.CancellationToken ct)
        {
            // Read on every call, so a change of current site changes which folder is queried.
            string folderId = this.siteService.CurrentSite.InternetId;
            NorraRia.Response<IReadOnlyList<CollaboratorResponseDto>> response = await this.usersClient.GetUsersWithAccessToFolderAsync(folderId, ct);
            if (CheckForError(response, nameof(this.GetCollaboratorsWithAccessToFolderAsync)))
            {
                return null;
            }
            return ConvertCollaboratorDtosToCollaborators(response.Data);
        }

        public async Task<NorraRiaUser> GetCurrentUserAsync(System.Threading.CancellationToken ct)
        {
            NorraRia.Response<UserResponseDto> response = await usersClient.GetCurrentUserAsync(ct);
            if (CheckForError(response, nameof(this.GetCurrentUserAsync)))
            {
                return null;
            }
            return ConvertUserDtoToUser(response.Data);
        }

        /// <summary>
        /// Only email is checked; the invitation is sent for the current site's folder.
        /// </summary>
        public async Task<NorraRiaUser> InviteUserAsync(string email, UserAccessLevel accessLevel, System.Threading.CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(email);

            string folderId = this.siteService.CurrentSite.InternetId;
            // Starts with the single role that matches the access level; for example, Operator
            // yields one role id, while Administrator ends with two after the step below.
            List<string> roleIds = new List<string> { RoleIdConverter.ToRoleId(accessLevel) };

            // Connect use two roles Administrator and ConnectAdministrator for admin users
            if (accessLevel == UserAccessLevel.Administrator)
            {
                roleIds.Add(RoleConstants.ConnectAdministrator);
            }

            NorraRia.Response<UserResponseDto> response = await this.usersClient.InviteUserAsync(folderId, email, roleIds, ct);
            if (CheckForError(response, nameof(this.InviteUserAsync)))
            {
                return null;
            }
            return ConvertUserDtoToUser(response.Data);
        }

        /// <summary>
        /// hid is passed through as the user identifier; the result is true only when CheckForError
        /// reports no error for the current site's folder.
        /// </summary>
        public async Task<bool> GrantUserAccessAsync(string hid, System.Threading.CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(hid);

            string folderId = this.siteService.CurrentSite.InternetId;
            NorraRia.Response response = await this.usersClient.GrantUserAccessAsync(folderId, hid, ct);
            return !CheckForError(response, nameof(this.GrantUserAccessAsync));
        }

        public async Task<bool> RestrictUserAccessAsync(string hid, System.Threading.CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(hid);

            string folderId = this.siteService.CurrentSite.InternetId;
            NorraRia.Response response = await this.usersClient.RestrictUserAccessAsync(folderId, hid, ct);
            return !CheckForError(response, nameof(this.RestrictUserAccessAsync));
        }

        /// <summary>
        /// Unlike grant and restrict, this call is not scoped to the current site's folder and
        /// sends only hid.
        /// </summary>
        public async Task<bool> RemovePendingInvitationAsync(string hid, System.Threading.CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(hid);

            NorraRia.Response response = await this.usersClient.RemovePendingInvitationAsync(hid, ct);
            return !CheckForError(response, nameof(this.RemovePendingInvitationAsync));
        }

        private static IReadOnlyList<NorraRiaUser> ConvertUserDtosToUsers(IEnumerable<UserResponseDto> users)
        {
            return users.Select(ConvertUserDtoToUser).ToReadOnlyList();
        }

        /// <summary>
        /// Copies the DTO field by field; a null DTO would throw a NullReferenceException here,
        /// which is why GetContactsAsync filters nulls first.
        /// </summary>
        private static NorraRiaUser ConvertUserDtoToUser(UserResponseDto user)
        {
            return new NorraRiaUser(
                hid: user.Hid,
                firstName: user.FirstName,
                lastName: user.LastName,
                email: user.Email,
                isPending: user.IsPending);
        }

        private static IReadOnlyList<Collaborator> ConvertCollaboratorDtosToCollaborators(IEnumerable<CollaboratorResponseDto> collaborators)
        {
            return collaborators.Select(ConvertCollaboratorDtoToCollaborator).ToReadOnlyList();
        }

        private static Collaborator ConvertCollaboratorDtoToCollaborator(CollaboratorResponseDto collaborator)
        {
            // A collaborator can hold several roles, such as the two ids InviteUserAsync sends for
            // an administrator; each role id is mapped to an access level, and only the highest of
            // them is kept for the Collaborator.
            IEnumerable<UserAccessLevel> accessLevels = collaborator.Roles.Select(r => RoleIdConverter.ToUserAccessLevel(r.Id));
            return new Collaborator(
                hid: collaborator.Hid,
                firstName: collaborator.FirstName,
                lastName: collaborator.LastName,
                email: collaborator.Email,
                isPending: collaborator.IsPending,
                accessLevel: UserAccessLevelHelper.GetHighestAccessLevel(accessLevels));
        }

    }
}
