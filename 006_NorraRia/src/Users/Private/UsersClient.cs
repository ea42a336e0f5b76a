/*
 * Carries out user operations the same way as the folder client: check the arguments, have
 * requestBuilder build a Request, then send it through connectClient with the status expected on
 * success. Reads expect OK, invite and grant expect Created and return the user, and restricting
 * access and removing an invitation are deletes that expect NoContent. Argument checks run before
 * any request is built.
 */
using NorraRia.Common;
using NorraRia.Internal;
using Axis.Core.Contracts;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace NorraRia.Users.Private
{
	internal class UsersClient : IUsersClient
	{
		private readonly INorraRiaClient connectClient;
		private readonly IUsersRequestBuilder requestBuilder;

		public UsersClient(INorraRiaClient connectClient, IUsersRequestBuilder requestBuilder)
		{
			this.connectClient = connectClient;
			this.requestBuilder = requestBuilder;
		}

		public Task<Response<IReadOnlyList<UserResponseDto>>> GetCollaboratorsAsync(CancellationToken ct)
		{
			// Collaborators are parsed as plain UserResponseDto, without the roles that
			// GetUsersWithAccessToFolderAsync reads.
			var r = requestBuilder.CollaboratorsRequest();
			return connectClient.SendGetAndParseAsync<IReadOnlyList<UserResponseDto>>(r, HttpStatusCode.OK, ct);
		}

		public Task<Response<IReadOnlyList<UserResponseDto>>> GetContactsAsync(CancellationToken ct)
		{
			var r = requestBuilder.ContactsRequest();
			return connectClient.SendGetAndParseAsync<IReadOnlyList<UserResponseDto>>(r, HttpStatusCode.OK, ct);
		}

		public Task<Response<IReadOnlyList<CollaboratorResponseDto>>> GetUsersWithAccessToFolderAsync(string folderId, CancellationToken ct)
		{
			Parameter.RequiresNotNullOrWhiteSpace(folderId);

			var r = requestBuilder.UsersWithAccessToFolderRequest(folderId);
			return connectClient.SendGetAndParseAsync<IReadOnlyList<CollaboratorResponseDto>>(r, HttpStatusCode.OK, ct);
		}

		public Task<Response<UserResponseDto>> InviteUserAsync(string folderId, string email, IReadOnlyList<string> roleIds, CancellationToken ct)
		{
			Parameter.RequiresNotNullOrWhiteSpace(folderId);
			Parameter.RequiresNotNullOrWhiteSpace(email);
			// roleIds is checked here before EmailToInviteDto enumerates it in its constructor.
			Parameter.RequiresNotNull(roleIds);

			var invite = new EmailToInviteDto(email, roleIds);
			var r = requestBuilder.InviteUserRequest(folderId, invite);
			return connectClient.SendPostAndParseAsync<UserResponseDto>(r, HttpStatusCode.Created, ct);
		}

		public Task<Response<UserResponseDto>> GrantUserAccessAsync(string folderId, string hid, CancellationToken ct)
		{
			Parameter.RequiresNotNullOrWhiteSpace(folderId);
			Parameter.RequiresNotNullOrWhiteSpace(hid);

			// The builder puts hid into a small JSON body itself, not through a DTO.
			var r = requestBuilder.GrantUserAccessRequest(folderId, hid);
			return connectClient.SendPostAndParseAsync<UserResponseDto>(r, HttpStatusCode.Created, ct);
		}

		public Task<Response> RestrictUserAccessAsync(string folderId, string hid, CancellationToken ct)
		{
			Parameter.RequiresNotNullOrWhiteSpace(folderId);
			Parameter.RequiresNotNullOrWhiteSpace(hid);

			var r = requestBuilder.RestrictAccessRequest(folderId, hid);
			return connectClient.DeleteAsync(r, HttpStatusCode.NoContent, ct);
		}

		public Task<Response<UserResponseDto>> GetCurrentUserAsync(CancellationToken ct)
		{
			var r = requestBuilder.CurrentUsersRequest();
			return connectClient.SendGetAndParseAsync<UserResponseDto>(r, HttpStatusCode.OK, ct);
		}

		public Task<Response> RemovePendingInvitationAsync(string hid, CancellationToken ct)
		{
			Parameter.RequiresNotNullOrWhiteSpace(hid);

			// The request is scoped to the current user, not to a folder, so only the hid is
			// needed.
			var r = requestBuilder.RemovePendingInvitationRequest(hid);
			return connectClient.DeleteAsync(r, HttpStatusCode.NoContent, ct);
		}
	}
}
