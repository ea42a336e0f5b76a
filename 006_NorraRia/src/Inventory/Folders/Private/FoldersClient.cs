/*
 * Implements folder operations on the shared NorraRia client with the same pattern as the device
 * client: check the arguments, build a Request through the folder request builder, send it, then
 * map the status. Reads and updates need 200, creation needs 201, and deletion maps 204 straight
 * to Ok. On the expected code the body is read and handed to the folder response parser; on any
 * other code ResponseStatusConverter picks the status and no body is read. HttpRequestException
 * becomes a Response that holds the exception, while cancellation and other exceptions are left to
 * the caller.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using NorraRia.Common;
using NorraRia.Internal;
using Axis.Core.Contracts;

namespace NorraRia.Inventory.Folders.Private
{
    internal class FoldersClient : IFoldersClient
    {
        /// <summary>
        /// Performs the HTTP calls; the builder only creates requests and the parser only reads
        /// strings.
        /// </summary>
        private readonly INorraRiaClient connectClient;
        private readonly IFolderRequestBuilder requestBuilder;
        private readonly IFolderResponseParser responseParser;

        public FoldersClient(INorraRiaClient connectClient, IFolderRequestBuilder requestBuilder, IFolderResponseParser responseParser)
        {
            this.connectClient = connectClient;
            this.requestBuilder = requestBuilder;
            this.responseParser = responseParser;
        }
        
        /// <inheritdoc />
        public async Task<Response<FolderDto>> GetFolderAsync(string id, CancellationToken ct)
        {
            // The argument check runs before the try block, outside the HttpRequestException
            // handler.
            Parameter.RequiresNotNullOrWhiteSpace(id);
            try
            {
                var getRequest = requestBuilder.BuildGetFolderRequest(id);
                var response = await connectClient.GetAsync(getRequest, ct);
                // Any code other than 200 skips the body; a 404 for an unknown id becomes
                // NotFound.
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    return new Response<FolderDto>(ResponseStatusConverter.Convert(response.StatusCode));
                }

                // Reading happens only after the status check, so the parser sees only the bodies
                // of 200 replies.
                var stringContent = await response.Content.ReadAsStringAsync();
                return responseParser.ParseGetFolderResponse(stringContent);
            }
            catch (HttpRequestException e)
            {
                return new Response<FolderDto>(e);
            }
        }

        /// <inheritdoc />
        public async Task<Response<IReadOnlyList<FolderDto>>> GetFoldersAsync(CancellationToken ct)
        {
            try
            {
                var getRequest = requestBuilder.BuildGetFoldersRequest();
                var response = await connectClient.GetAsync(getRequest, ct);
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    // For example, 401 becomes Unauthorized and 500 becomes UnexpectedStatusCode.
                    return new Response<IReadOnlyList<FolderDto>>(ResponseStatusConverter.Convert(response.StatusCode));
                }

                var stringContent = await response.Content.ReadAsStringAsync();
                return responseParser.ParseGetFoldersResponse(stringContent);
            }
            catch (HttpRequestException e)
            {
                return new Response<IReadOnlyList<FolderDto>>(e);
            }
        }
        
        /// <inheritdoc />
        public async Task<Response<FolderDto>> CreateFolderAsync(string name, string parentId, CancellationToken ct)
        {
            // Only the name is checked; parentId is passed on as given, including null.
            Parameter.RequiresNotNullOrWhiteSpace(name);
            try
            {
                var folderDto = new FolderToCreateDto(name, parentId);
                var postRequest = requestBuilder.BuildCreateFolderRequest(folderDto);
                var response = await connectClient.PostAsync(postRequest, ct);

                // Creation needs 201 Created before the body is parsed; other codes, 200 included,
                // are mapped by the converter alone.
                if (response.StatusCode != HttpStatusCode.Created)
                {
                    return new Response<FolderDto>(ResponseStatusConverter.Convert(response.StatusCode));
                }

                var stringContent = await response.Content.ReadAsStringAsync();
                return responseParser.ParseCreateFolderResponse(stringContent);
            }
            catch (HttpRequestException e)
            {
                return new Response<FolderDto>(e);
            }
        }
        
        /// <inheritdoc />
        public async Task<Response<IReadOnlyList<FolderDto>>> GetRootFoldersAsync(CancellationToken ct)
        {
            try
            {
                // Root folders have their own request; the reply is parsed as a list, like the
                // full folder list.
                var getRequest = requestBuilder.BuildGetRootFoldersRequest();
                var response = await connectClient.GetAsync(getRequest, ct);
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    return new Response<IReadOnlyList<FolderDto>>(ResponseStatusConverter.Convert(response.StatusCode));
                }

                var stringContent = await response.Content.ReadAsStringAsync();
                return responseParser.ParseGetRootFoldersResponse(stringContent);
            }
            catch (HttpRequestException e)
            {
                return new Response<IReadOnlyList<FolderDto>>(e);
            }
        }
        
        /// <inheritdoc />
        public async Task<Response<IReadOnlyList<FolderDto>>> GetFoldersInFolderAsync(string id, CancellationToken ct,
            bool recursive = false)
        {
            Parameter.RequiresNotNullOrWhiteSpace(id);
            try
            {
                // The recursive flag goes to the request builder, which decides how it shapes the
                // request; the default false is used when the caller omits it.
                var getRequest = requestBuilder.BuildGetFoldersFromFolderRequest(id, recursive);
                var response = await connectClient.GetAsync(getRequest, ct);
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    return new Response<IReadOnlyList<FolderDto>>(ResponseStatusConverter.Convert(response.StatusCode));
                }

                var stringContent = await response.Content.ReadAsStringAsync();
                return responseParser.ParseGetFoldersFromFolderResponse(stringContent);
            }
            catch (HttpRequestException e)
            {
                return new Response<IReadOnlyList<FolderDto>>(e);
            }
        }
        
        /// <inheritdoc />
        public async Task<Response<FolderDto>> UpdateFolderAsync(string id, string name, string parentId, CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(id);
            Parameter.RequiresNotNullOrWhiteSpace(name);
            try
            {
                // Both name and parentId go into the update body; parentId is not checked, so null
                // is passed on unchanged.
                var folderToUpdateDto = new FolderToUpdateDto(name, parentId);
                var postRequest = requestBuilder.BuildUpdateFolderRequest(id, folderToUpdateDto);
                // The update is sent as POST and needs 200, not 201, before the updated folder is
                // parsed.
                var response = await connectClient.PostAsync(postRequest, ct);

                if (response.StatusCode != HttpStatusCode.OK)
                {
                    return new Response<FolderDto>(ResponseStatusConverter.Convert(response.StatusCode));
                }

                var stringContent = await response.Content.ReadAsStringAsync();
                return responseParser.ParseUpdateFolderResponse(stringContent);
            }
            catch (HttpRequestException e)
            {
                return new Response<FolderDto>(e);
            }
        }

        /// <inheritdoc />
        public async Task<Response> DeleteFolderAsync(string folderId, CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(folderId);
            try
            {
                var request = requestBuilder.BuildDeleteFolderRequest(folderId);
                var response = await connectClient.DeleteAsync(request, ct);
                // 204 becomes Ok directly; any other code goes through the converter, which also
                // turns 200 into Ok and, for example, 409 into Conflict.
                return response.StatusCode == HttpStatusCode.NoContent
                ? new Response(ResponseStatus.Ok)
                : new Response(ResponseStatusConverter.Convert(response.StatusCode));
            }
            catch (HttpRequestException e)
            {
                // Unlike DevicesClient, which reports NetworkError with the message, this passes
                // the whole exception to Response.
                return new Response(e);
            }
        }
    }
}
