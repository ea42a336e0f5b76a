/*
 * Declares one builder method for each users and folder-access call, each returning a Request;
 * folder calls take a folder id, and access, restriction and invitation-removal calls take an hid.
 */
using System.Net.Http;
using NorraRia.Common;

namespace NorraRia.Users.Private
{
    internal interface IUsersRequestBuilder
    {
        Request UsersWithAccessToFolderRequest(string folderId);
        Request GrantUserAccessRequest(string folderId, string hid);
        Request RestrictAccessRequest(string folderId, string hid);
        Request InviteUserRequest(string folderId, EmailToInviteDto inviteDto);
        Request CurrentUsersRequest();
        Request CollaboratorsRequest();
        Request ContactsRequest();
        Request RemovePendingInvitationRequest(string hid);
    }
}
