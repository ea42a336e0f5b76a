/*
 * Asynchronous user operations: read the current user, their collaborators and contacts, and the
 * users with access to a folder; invite users, grant or restrict access, and remove pending
 * invitations. Folder-scoped calls take a folderId, and calls on a single user take its hid.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace NorraRia.Users
{
	public interface IUsersClient
	{
		Task<Response<IReadOnlyList<UserResponseDto>>> GetCollaboratorsAsync(CancellationToken ct);

		Task<Response<IReadOnlyList<UserResponseDto>>> GetContactsAsync(CancellationToken ct);

		Task<Response<UserResponseDto>> InviteUserAsync(string folderId, string email, IReadOnlyList<string> roleIds, CancellationToken ct);

		Task<Response<UserResponseDto>> GrantUserAccessAsync(string folderId, string hid, CancellationToken ct);

		Task<Response> RestrictUserAccessAsync(string folderId, string hid, CancellationToken ct);

		Task<Response<IReadOnlyList<CollaboratorResponseDto>>> GetUsersWithAccessToFolderAsync(string folderId, CancellationToken ct);

		Task<Response<UserResponseDto>> GetCurrentUserAsync(CancellationToken ct);

		Task<Response> RemovePendingInvitationAsync(string hid, CancellationToken ct);
	}
}
