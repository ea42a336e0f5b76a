using NorraRia.Common;

namespace NorraRia.Inventory.Users.Private
{
    /// <summary>
    ///     Interface for classes that build requests for using user endpoints
    /// </summary>
    internal interface IUsersRequestBuilder
    {
        /// <summary>
        ///     Build a request to get all users with access to a specific folder
        /// </summary>
        /// <param name="folderId">The folder for which to find users with access</param>
        /// <returns>The built request</returns>
        Request UsersWithAccessToFolderRequest(string folderId);

        /// <summary>
        ///     Build a request to grant a user access to a specific folder
        /// </summary>
        /// <param name="folderId">The folder for which to grant access</param>
        /// <param name="hid">The H-id of the user to grant access to</param>
        /// <returns>The built request</returns>
        Request GrantUserAccessRequest(string folderId, string hid);

        /// <summary>
        ///     Build a request to restrict access from a specific folder
        /// </summary>
        /// <param name="folderId">The folder for which to restrict access</param>
        /// <param name="hid">The H-id of the user to restrict access to</param>
        /// <returns>The built request</returns>
        Request RestrictAccessRequest(string folderId, string hid);

        /// <summary>
        ///     Build a request to invite a user
        /// </summary>
        /// <param name="folderId">The folder id of the folder to which to invite the user</param>
        /// <param name="email">The email of the user to be invited</param>
        /// <returns>The built request</returns>
        Request InviteUserRequest(string folderId, string email);

        /// <summary>
        ///     Build a request to fetch the user's information
        /// </summary>
        /// <returns>The built request</returns>
        Request CurrentUsersRequest();

        /// <summary>
        ///     Build a request to fetch user collaborators
        /// </summary>
        /// <returns>The built request</returns>
        Request CollaboratorsRequest();

        /// <summary>
        ///     Build a request to fetch user contacts
        /// </summary>
        /// <returns>The built request</returns>
        Request ContactsRequest();

        /// <summary>
        ///     Build a teq=quest to remove a user from the current user's collaborators
        /// </summary>
        /// <param name="hid">The H-id of the user to remove</param>
        /// <returns>The built request</returns>
        Request RemovePendingInvitationRequest(string hid);
    }
}
