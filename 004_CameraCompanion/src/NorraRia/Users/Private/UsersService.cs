/*
 * Wraps the users client to list, invite and manage the access of users, turning each
 * UserResponseDto into a NorraRiaUser. Calls that are scoped to a folder (listing users with
 * access, inviting, granting and restricting) take the folder id from the current site's
 * InternetId. The site service is read on every call, so a current site must be set first.
 * Failures are logged as warnings and become an empty list, null or false instead of an exception.
 * Only the contacts list skips null DTOs before conversion.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using NorraRia;
using NorraRia.Users;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using CameraCompanion.Sites;
using Common.Extensions;

namespace CameraCompanion.NorraRia.Users.Private
{
	internal class UsersService : IUsersService
    {
        private readonly IUsersClient usersClient;
        private readonly ISiteService siteService;

        public UsersService(IUsersClient usersClient, ISiteService siteService)
        {
            this.usersClient = usersClient;
            this.siteService = siteService;
        }

        public async Task<IReadOnlyList<NorraRiaUser>> GetCollaboratorsAsync(CancellationToken ct)
        {
            var result = await usersClient.GetCollaboratorsAsync(ct);
            if (result.HasError)
            {
                Log.Warn($"Failed to get all connections for current user. Status code: {result.Status}");
                return Enumerable.Empty<NorraRiaUser>().ToReadOnlyList();
            }
            return ConvertDtosUsers(result.Data).ToReadOnlyList();
        }

		public async Task<IReadOnlyList<NorraRiaUser>> GetContactsAsync(CancellationToken ct)
        {
            var result = await usersClient.GetContactsAsync(ct);
            if (result.HasError)
            {
                Log.Warn($"Failed to get all connections for current user. Status code: {result.Status}");
                return Enumerable.Empty<NorraRiaUser>().ToReadOnlyList();
            }
            // Null DTOs are dropped before conversion because ConvertDtoToUser reads members of
            // every entry.
            return ConvertDtosUsers(result.Data.Where(d => d != null)).ToReadOnlyList();
        }

		public async Task<IReadOnlyList<NorraRiaUser>> GetUsersWithAccessToFolderAsync(CancellationToken ct)
		{
			// The site's InternetId serves as the folder id, and it is read on each call, so a
			// change of site takes effect at the next call.
			var folderId = siteService.CurrentSite.InternetId; 
			var result = await usersClient.GetUsersWithAccessToFolderAsync(folderId, ct);
			if (result.HasError)
			{
				Log.Warn($"Failed to get users with access to this site. Status code: {result.Status}");
				return Enumerable.Empty<NorraRiaUser>().ToReadOnlyList();
			}
			// ConvertDtosUsers already returns a read-only list, so this result needs no further
			// wrapping.
			return ConvertDtosUsers(result.Data);
		}

		public async Task<NorraRiaUser> GetCurrentUserAsync(CancellationToken ct)
        {
            var result = await usersClient.GetCurrentUserAsync(ct);
            if (result.HasError)
            {
                Log.Warn($"Failed to get users with access to this site. Status code: {result.Status}");
                return null;
            }
            // Null on failure; on success the returned user is built from the DTO in the same way
            // as list entries.
            return ConvertDtoToUser(result.Data);
        }

		public async Task<NorraRiaUser> InviteUserAsync(string email, CancellationToken ct)
        {
            // The email is validated before the site is read, so a blank email throws without
            // touching the site service.
            Parameter.RequiresNotNullOrWhiteSpace(email, nameof(email));
            var filedId = siteService.CurrentSite.InternetId; 
            var result = await usersClient.InviteUserAsync(filedId, email, ct);
            if (result.HasError)
            {
                Log.Warn($"Failed to invite user with email {email}. Status code {result.Status}");
                return null;
            }
            return ConvertDtoToUser(result.Data);
        }

		/// <summary>
		/// Returns true only when the client reports no error. A failure is also logged with its
		/// status code.
		/// </summary>
		public async Task<bool> GrantUserAccessAsync(string hid, CancellationToken ct)
		{
			Parameter.RequiresNotNullOrWhiteSpace(hid, nameof(hid));
			var filedId = siteService.CurrentSite.InternetId;
			var result = await usersClient.GrantUserAccessAsync(filedId, hid, ct);
			if (result.HasError)
			{
				Log.Warn($"Failed to grant access to user with hid: {hid}. Status code {result.Status}");
			}
			// The result is the negation of HasError, so a successful call yields true whatever
			// data the response holds.
			return !result.HasError;
		}

            public async Task<bool> RestrictUserAccessAsync(string hid, CancellationToken ct)
		{
			Parameter.RequiresNotNullOrWhiteSpace(hid, nameof(hid));
			var fieldId = siteService.CurrentSite.InternetId;
			var result = await usersClient.RestrictUserAccessAsync(fieldId, hid, ct);
			if (result.HasError)
			{
				Log.Warn($"Failed to restrict user with hid {hid} access to the current site.");
			}
			return !result.HasError;
		}

		/// <summary>
		/// Unlike grant and restrict, this call is not scoped to the current site; the client
		/// receives only the hid.
		/// </summary>
		public async Task<bool> RemovePendingInvitationAsync(string hid, CancellationToken ct)
		{
			Parameter.RequiresNotNullOrWhiteSpace(hid, nameof(hid));
			var result = await usersClient.RemovePendingInvitationAsync(hid, ct);
			if (result.HasError)
			{
				Log.Warn($"Failed to remove pending user invitation with hid {hid}.");
			}
			return !result.HasError;
		}

		/// <summary>
		/// Converts each DTO in order and wraps the results as a read-only list. An empty input
		/// gives an empty list.
		/// </summary>
		private IReadOnlyList<NorraRiaUser> ConvertDtosUsers(IEnumerable<UserResponseDto> devices)
		{
			return devices.Select(ConvertDtoToUser).ToReadOnlyList();
		} 

		/// <summary>
		/// Copies the hid, both names, the email and the pending flag across one to one, with no
		/// validation or defaults.
		/// </summary>
		private NorraRiaUser ConvertDtoToUser(UserResponseDto connection)
        {
            return new NorraRiaUser(connection.Hid, connection.FirstName, connection.LastName, connection.Email, connection.IsPending);
        }
    }
}
