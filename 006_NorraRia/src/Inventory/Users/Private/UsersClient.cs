/*
 * Runs the user and collaborator calls against the service. Each method builds a request with the
 * request builder, sends it through the shared client with the verb the operation needs, and
 * accepts one status: OK for reads, Created for invite and grant, NoContent for the two deletes.
 * Any other status is converted to a ResponseStatus with no data. On a match, reads, invite and
 * grant pass the body to the response parser, while deletes return Ok without reading it. An
 * HttpRequestException becomes a NetworkError response carrying its message.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading;
using Axis.Core.Contracts;
using NorraRia.Internal;
using System.Threading.Tasks;

namespace NorraRia.Inventory.Users.Private
{
    internal class UsersClient : IUsersClient
    {
        /// <summary>
        /// Which of its Get, Post or Delete methods is called decides the verb; the listing and
        /// granting requests share one path.
        /// </summary>
        private readonly INorraRiaClient connectClient;
        private readonly IUsersRequestBuilder requestBuilder;
        private readonly IUsersResponseParser responseParser;

        public UsersClient(INorraRiaClient connectClient, IUsersRequestBuilder requestBuilder,
            IUsersResponseParser responseParser)
        {
            this.connectClient = connectClient;
            this.requestBuilder = requestBuilder;
            this.responseParser = responseParser;
        }

        /// <summary>
        /// Lists the current user's collaborators. Its status check and parsing match the other
        /// list calls; only the request built differs.
        /// </summary>
        public async Task<Response<IReadOnlyList<UserResponseDto>>> GetCollaboratorsAsync(CancellationToken ct)
        {
            try
            {
                var request = requestBuilder.CollaboratorsRequest();
                var response = await connectClient.GetAsync(request, ct);

                // Any status but 200, including other 2xx codes, is reported as an error and the
                // body is left unread.
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    return new Response<IReadOnlyList<UserResponseDto>>(ResponseStatusConverter.Convert(response.StatusCode));
                }

                var responseBody = await response.Content.ReadAsStringAsync();
                return responseParser.ParseUsersResponse(responseBody);
            }
            catch (HttpRequestException requestException)
            {
                // Only HttpRequestException is caught; a cancellation through ct or any other
                // exception reaches the caller.
                return new Response<IReadOnlyList<UserResponseDto>>(requestException);
            }
        }

        public async Task<Response<IReadOnlyList<UserResponseDto>>> GetContactsAsync(CancellationToken ct)
        {
            try
            {
                var request = requestBuilder.ContactsRequest();
                var response = await connectClient.GetAsync(request, ct);

                if (response.StatusCode != HttpStatusCode.OK)
                {
                    return new Response<IReadOnlyList<UserResponseDto>>(ResponseStatusConverter.Convert(response.StatusCode));
                }

                var responseBody = await response.Content.ReadAsStringAsync();
                return responseParser.ParseUsersResponse(responseBody);
            }
            catch (HttpRequestException requestException)
            {
                return new Response<IReadOnlyList<UserResponseDto>>(requestException);
            }
        }

        /// <summary>
        /// Lists users with access to one folder, on the same path that GrantUserAccessAsync posts
        /// to.
        /// </summary>
        public async Task<Response<IReadOnlyList<UserResponseDto>>> GetUsersWithAccessToFolderAsync(string folderId, CancellationToken ct)
        {
            // Runs before the try, so a failed check is not turned into a Response and reaches the
            // caller as thrown.
            Parameter.RequiresNotNullOrWhiteSpace(folderId);

            try
            {
                var request = requestBuilder.UsersWithAccessToFolderRequest(folderId);
                var response = await connectClient.GetAsync(request, ct);

                if (response.StatusCode != HttpStatusCode.OK)
                {
                    return new Response<IReadOnlyList<UserResponseDto>>(ResponseStatusConverter.Convert(response.StatusCode));
                }

                var responseBody = await response.Content.ReadAsStringAsync();
                return responseParser.ParseUsersResponse(responseBody);
            }
            catch (HttpRequestException requestException)
            {
                return new Response<IReadOnlyList<UserResponseDto>>(requestException);
            }
        }

        /// <summary>
        /// Invites by email address. Success requires 201 Created, and the created user entry is
        /// parsed from the body.
        /// </summary>
        public async Task<Response<UserResponseDto>> InviteUserAsync(string folderId, string email, CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(folderId);
            Parameter.RequiresNotNullOrWhiteSpace(email);

            try
            {
                var request = requestBuilder.InviteUserRequest(folderId, email);
                var response = await connectClient.PostAsync(request, ct);

                // A 200 here counts as an error, since only Created is accepted.
                if (response.StatusCode != HttpStatusCode.Created)
                {
                    return new Response<UserResponseDto>(ResponseStatusConverter.Convert(response.StatusCode));
                }

                var responseBody = await response.Content.ReadAsStringAsync();
                return responseParser.ParseUserResponse(responseBody);
            }
            catch (HttpRequestException requestException)
            {
                return new Response<UserResponseDto>(requestException);
            }
        }

        /// <summary>
        /// Grants folder access to an existing user by hid, posting to the folder's collaborators
        /// path; like an invite, it expects 201 Created.
        /// </summary>
        public async Task<Response<UserResponseDto>> GrantUserAccessAsync(string folderId, string hid, CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(folderId);
            Parameter.RequiresNotNullOrWhiteSpace(hid);

            try
            {
                var request = requestBuilder.GrantUserAccessRequest(folderId, hid);
                var response = await connectClient.PostAsync(request, ct);

                if (response.StatusCode != HttpStatusCode.Created)
                {
                    return new Response<UserResponseDto>(ResponseStatusConverter.Convert(response.StatusCode));
                }

                var responseBody = await response.Content.ReadAsStringAsync();
                return responseParser.ParseUserResponse(responseBody);
            }
            catch (HttpRequestException requestException)
            {
                return new Response<UserResponseDto>(requestException);
            }
        }

        /// <summary>
        /// Removes one user's access to one folder with a DELETE on that collaborator's path under
        /// the folder.
        /// </summary>
        public async Task<Response> RestrictUserAccessAsync(string folderId, string hid, CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(folderId);
            Parameter.RequiresNotNullOrWhiteSpace(hid);

            try
            {
                var request = requestBuilder.RestrictAccessRequest(folderId, hid);
                var response = await connectClient.DeleteAsync(request, ct);

                // 204 NoContent is the only success. The body is never read, and Ok comes back
                // with an empty ErrorInfo.
                return response.StatusCode != HttpStatusCode.NoContent
                    ? new Response(ResponseStatusConverter.Convert(response.StatusCode))
                    : new Response(ResponseStatus.Ok);
            }
            catch (HttpRequestException requestException)
            {
                return new Response(requestException);
            }
        }

        /// <summary>
        /// Fetches the user entry at the self path; it expects 200 OK and parses a single user.
        /// </summary>
        public async Task<Response<UserResponseDto>> GetCurrentUserAsync(CancellationToken ct)
        {
            try
            {
                var request = requestBuilder.CurrentUsersRequest();
                var response = await connectClient.GetAsync(request, ct);

                if (response.StatusCode != HttpStatusCode.OK)
                {
                    return new Response<UserResponseDto>(ResponseStatusConverter.Convert(response.StatusCode));
                }

                var responseBody = await response.Content.ReadAsStringAsync();
                return responseParser.ParseUserResponse(responseBody);
            }
            catch (HttpRequestException requestException)
            {
                return new Response<UserResponseDto>(requestException);
            }
        }

        /// <summary>
        /// Deletes a pending invitation by hid under the self collaborators path rather than under
        /// a folder; success is 204 NoContent.
        /// </summary>
        public async Task<Response> RemovePendingInvitationAsync(string hid, CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(hid);

            try
            {
                var request = requestBuilder.RemovePendingInvitationRequest(hid);
                var response = await connectClient.DeleteAsync(request, ct);

                return response.StatusCode != HttpStatusCode.NoContent
                    ? new Response(ResponseStatusConverter.Convert(response.StatusCode))
                    : new Response(ResponseStatus.Ok);
            }
            catch (HttpRequestException requestException)
            {
                return new Response<UserResponseDto>(requestException);
            }
        }
    }
}
