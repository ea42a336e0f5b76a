/*
 * Builds Request objects for the user and collaborator endpoints by filling path templates through
 * the URI helper. Grant and invite add a small JSON body written with string.Format, and the other
 * requests have no body. Folder calls sit under the folder's path, and the current user's calls
 * sit under the self path.
 */
using System.Globalization;
using Newtonsoft.Json;
using NorraRia.Common;
using NorraRia.Internal;

namespace NorraRia.Inventory.Users.Private
{
    internal class UsersRequestBuilder : IUsersRequestBuilder
    {
        private readonly IUriHelper uriHelper;

        public UsersRequestBuilder(IUriHelper uriHelper)
        {
            this.uriHelper = uriHelper;
        }

        public Request UsersWithAccessToFolderRequest(string folderId)
        {
            var uri = uriHelper.BuildEncodedUrl("/folders/{0}/collaborators", folderId);

            return new Request(uri);
        }

        public Request GrantUserAccessRequest(string folderId, string hid)
        {
            // Same path as UsersWithAccessToFolderRequest; the sender's verb tells listing from
            // granting.
            var uri = uriHelper.BuildEncodedUrl("/folders/{0}/collaborators", folderId);

            // Doubled braces are literal braces in string.Format, so a hid of u1 gives {"hid":
            // "u1"}.
            var body = string.Format(CultureInfo.InvariantCulture, "{{\"hid\": \"{0}\"}}", hid);

            return new Request(uri, body);
        }

        public Request RestrictAccessRequest(string folderId, string hid)
        {
            // The hid becomes a second path segment, so the request targets one collaborator of
            // one folder.
            var uri = uriHelper.BuildEncodedUrl("/folders/{0}/collaborators/{1}", folderId, hid);

            return new Request(uri);
        }

        public Request InviteUserRequest(string folderId, string email)
        {
            var uri = uriHelper.BuildEncodedUrl("/folders/{0}/invites", folderId);

            // Built like the grant body, but the address is written as a JSON string, escaped.
            var body = string.Format(CultureInfo.InvariantCulture, "{{\"email\": {0}}}", JsonConvert.ToString(email));

            return new Request(uri, body);
        }

        public Request CurrentUsersRequest()
        {
            var uri = uriHelper.BuildEncodedUrl("/users/self");

            return new Request(uri);
        }

        public Request CollaboratorsRequest()
        {
            var uri = uriHelper.BuildEncodedUrl("/users/self/collaborators");

            return new Request(uri);
        }

        public Request ContactsRequest()
        {
            var uri = uriHelper.BuildEncodedUrl("/users/self/contacts");

            return new Request(uri);
        }

        public Request RemovePendingInvitationRequest(string hid)
        {
            // Unlike RestrictAccessRequest, this path names no folder; it is the self
            // collaborators path plus the hid.
            var uri = uriHelper.BuildEncodedUrl("/users/self/collaborators/{0}", hid);

            return new Request(uri);
        }
    }
}
