/*
 * Builds Request objects for the user endpoints, with the path templates written inline. Only the
 * invite request goes through jsonSerializer; the grant request formats its JSON by hand, and the
 * rest send string.Empty.
 */
using NorraRia.Common;
using NorraRia.Internal;
using System.Globalization;

namespace NorraRia.Users.Private
{
	internal class UsersRequestBuilder : IUsersRequestBuilder
	{

		private readonly IUriHelper uriHelper;
		private readonly IJsonSerializer jsonSerializer;

		public UsersRequestBuilder(IUriHelper uriHelper, IJsonSerializer jsonSerializer)
		{
			this.uriHelper = uriHelper;
			this.jsonSerializer = jsonSerializer;
		}

		public Request UsersWithAccessToFolderRequest(string folderId)
		{
			// This uses the same template as the grant request, and only the send method chosen in
			// UsersClient differs.
			var url = uriHelper.BuildEncodedUrl("/folders/{0}/collaborators", folderId);
			return new Request(url, string.Empty);
		}

		public Request GrantUserAccessRequest(string folderId, string hid)
		{
			var url = uriHelper.BuildEncodedUrl("/folders/{0}/collaborators", folderId);
			// Doubled braces are format escapes, so hid u1 gives {"hid": "u1"}, with the value
			// inserted as given.
			var json = string.Format(CultureInfo.InvariantCulture, "{{\"hid\": \"{0}\"}}", hid);
			return new Request(url, json);
		}

		public Request RestrictAccessRequest(string folderId, string hid)
		{
			var url = uriHelper.BuildEncodedUrl("/folders/{0}/collaborators/{1}", folderId, hid);
			return new Request(url, string.Empty);
		}

		public Request InviteUserRequest(string folderId, EmailToInviteDto inviteDto)
		{
			var url = uriHelper.BuildEncodedUrl("/folders/{0}/invites", folderId);
			var json = jsonSerializer.SerializeObject(inviteDto);
			return new Request(url, json);
		}

		public Request CurrentUsersRequest()
		{
			var url = uriHelper.BuildEncodedUrl("/users/self");
			return new Request(url, string.Empty);
		}

		public Request CollaboratorsRequest()
		{
			var url = uriHelper.BuildEncodedUrl("/users/self/collaborators");
			return new Request(url, string.Empty);
		}

		public Request ContactsRequest()
		{
			var url = uriHelper.BuildEncodedUrl("/users/self/contacts");
			return new Request(url, string.Empty);
		}

		public Request RemovePendingInvitationRequest(string hid)
		{
			// This template is under /users/self, not under a folder.
			var url = uriHelper.BuildEncodedUrl("/users/self/collaborators/{0}", hid);
			return new Request(url, string.Empty);
		}
	}
}
