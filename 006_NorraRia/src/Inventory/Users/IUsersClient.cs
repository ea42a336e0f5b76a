using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace NorraRia.Inventory.Users
{
    /// <summary>
    ///     Provides access to users
    /// </summary>
    public interface IUsersClient
    {
        /// <summary>
        ///     Get all the users in the same domain as <see cref="ConnectClient.User"/>
        /// </summary>
        /// <param name="ct">Cancellation token</param>
        /// <returns>All users in the same domain as eh request is being made</returns>
        /// <seealso cref="UserResponseDto"/>
        Task<Response<IReadOnlyList<UserResponseDto>>> GetCollaboratorsAsync(CancellationToken ct);

        /// <summary>
        ///     Get all the contacts present in a user's domain
        /// </summary>
        /// <param name="ct">Cancellation token</param>
        /// <returns>Response containing all the user's contacts</returns>
        Task<Response<IReadOnlyList<UserResponseDto>>> GetContactsAsync(CancellationToken ct);

        /// <summary>
        ///     Invite a user to the domain
        /// </summary>
        /// <param name="folderId">The folder to which the user is to be invited</param>
        /// <param name="email">The email address of the user to invite</param>
        /// <param name="ct">Cancellation token</param>
        /// <returns>Response containing if the request succeeded and in that case the information of the invited user</returns>
        /// <seealso cref="UserResponseDto"/>
        Task<Response<UserResponseDto>> InviteUserAsync(string folderId, string email, CancellationToken ct);

        /// <summary>
        ///     Grant access to a user for a specific folder
        /// </summary>
        /// <param name="folderId">The folder for which to grant access</param>
        /// <param name="hid">The H-id of the user to grant access to</param>
        /// <param name="ct">Cancellation token</param>
        /// <returns>Response containing the details of the user to which access was granted</returns>
        /// <seealso cref="UserResponseDto"/>
        Task<Response<UserResponseDto>> GrantUserAccessAsync(string folderId, string hid, CancellationToken ct);

        /// <summary>
        ///     Restrict access of a user to a specific folder
        /// </summary>
        /// <param name="folderId">The folder for which to restrict access</param>
        /// <param name="hid">The H-id of the user to restrict access to</param>
        /// <param name="ct">Cancellation token</param>
        /// <returns>Response containing an indicator to the outcome of the request</returns>
        Task<Response> RestrictUserAccessAsync(string folderId, string hid, CancellationToken ct);

        /// <summary>
        ///     Get all users with access to a specific folder
        /// </summary>
        /// <param name="folderId">The folder for which to find users with access</param>
        /// <param name="ct">Cancellation token</param>
        /// <returns>A response wrapping the list of users</returns>
        /// <seealso cref="UserResponseDto"/>
        Task<Response<IReadOnlyList<UserResponseDto>>> GetUsersWithAccessToFolderAsync(string folderId, CancellationToken ct);

        /// <summary>
        ///     Retrieve the datails of the currently authenticated user:
        /// </summary>
        /// <param name="ct">Cancellation token</param>
        /// <returns>Response containing the authenticated user</returns>
        Task<Response<UserResponseDto>> GetCurrentUserAsync(CancellationToken ct);

        /// <summary>
        ///     Remove a user from the current user's collaborators
        /// </summary>
        /// <param name="hid">The H-id of the user to remove</param>
        /// <param name="ct">Cancellation token</param>
        /// <returns>Response containing the result of the remove operation</returns>
        Task<Response> RemovePendingInvitationAsync(string hid, CancellationToken ct);
    }
}
