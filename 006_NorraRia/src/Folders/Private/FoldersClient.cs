/*
 * Carries out folder operations by checking the arguments, asking requestBuilder for a Request and
 * handing it to connectClient along with the status code expected on success. Reads and updates
 * expect OK, creating a folder or adding a role expects Created, and deletes expect NoContent.
 * Calls that return data go through the parse methods typed to FolderDto, a list of FolderDto or a
 * list of RoleDto, while delete and add-role return a plain Response. Nothing is shared between
 * calls beyond the two injected collaborators.
 */
using NorraRia.Common;
using NorraRia.Internal;
using Axis.Core.Contracts;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace NorraRia.Folders.Private
{
	internal class FoldersClient : IFoldersClient
	{
		private readonly INorraRiaClient connectClient;
		private readonly IFolderRequestBuilder requestBuilder;

		public FoldersClient(INorraRiaClient connectClient, IFolderRequestBuilder requestBuilder)
		{
			this.connectClient = connectClient;
			this.requestBuilder = requestBuilder;
		}

		public Task<Response<FolderDto>> GetFolderAsync(string id, CancellationToken ct)
		{
			// These methods are not async, so if a Parameter check throws, the exception reaches
			// the caller directly and not through the returned Task.
			Parameter.RequiresNotNullOrWhiteSpace(id);

			var r = requestBuilder.BuildGetFolderRequest(id);
			return connectClient.SendGetAndParseAsync<FolderDto>(r, HttpStatusCode.OK, ct);
		}

		public Task<Response<IReadOnlyList<FolderDto>>> GetFoldersAsync(CancellationToken ct)
		{
			var r = requestBuilder.BuildGetFoldersRequest();
			return connectClient.SendGetAndParseAsync<IReadOnlyList<FolderDto>>(r, HttpStatusCode.OK, ct);
		}

		public Task<Response<FolderDto>> CreateFolderAsync(string name, string parentId, CancellationToken ct)
		{
			Parameter.RequiresNotNullOrWhiteSpace(name);

			// parentId is not checked; null is allowed and gives a payload with no parent
			// reference.
			var folderDto = new FolderToCreateDto(name, parentId);
			var r = requestBuilder.BuildCreateFolderRequest(folderDto);
			return connectClient.SendPostAndParseAsync<FolderDto>(r, HttpStatusCode.Created, ct);
		}

		public Task<Response<IReadOnlyList<FolderDto>>> GetRootFoldersAsync(CancellationToken ct)
		{
			var r = requestBuilder.BuildGetRootFoldersRequest();
			return connectClient.SendGetAndParseAsync<IReadOnlyList<FolderDto>>(r, HttpStatusCode.OK, ct);
		}

		public Task<Response<IReadOnlyList<FolderDto>>> GetFoldersInFolderAsync(string id, CancellationToken ct, bool recursive = false)
		{
			Parameter.RequiresNotNullOrWhiteSpace(id);

			var r = requestBuilder.BuildGetFoldersFromFolderRequest(id, recursive);
			return connectClient.SendGetAndParseAsync<IReadOnlyList<FolderDto>>(r, HttpStatusCode.OK, ct);
		}

		public Task<Response<FolderDto>> UpdateFolderAsync(string id, string name, string parentId, CancellationToken ct)
		{
			Parameter.RequiresNotNullOrWhiteSpace(id);
			Parameter.RequiresNotNullOrWhiteSpace(name);

			var folderDto = new FolderToUpdateDto(name, parentId);
			var r = requestBuilder.BuildUpdateFolderRequest(id, folderDto);
			// The update is sent through SendPostAndParseAsync and expects OK, not Created.
			return connectClient.SendPostAndParseAsync<FolderDto>(r, HttpStatusCode.OK, ct);
		}

		public Task<Response> DeleteFolderAsync(string folderId, CancellationToken ct)
		{
			Parameter.RequiresNotNullOrWhiteSpace(folderId);

			var r = requestBuilder.BuildDeleteFolderRequest(folderId);
			return connectClient.DeleteAsync(r, HttpStatusCode.NoContent, ct);
		}

		public Task<Response<IReadOnlyList<RoleDto>>> GetRolesAsync(string folderId, CancellationToken ct)
		{
			Parameter.RequiresNotNullOrWhiteSpace(folderId);

			var r = requestBuilder.BuildGetRolesRequest(folderId);
			return connectClient.SendGetAndParseAsync<IReadOnlyList<RoleDto>>(r, HttpStatusCode.OK, ct);
		}

		public Task<Response> AddRoleInFolderAsync(string folderId, string roleId, CancellationToken ct)
		{
			Parameter.RequiresNotNullOrWhiteSpace(folderId);

			// Only folderId is checked, and roleId goes straight into RoleToAddDto.
			var roleToAdd = new RoleToAddDto(roleId);
			var r = requestBuilder.BuildAddRoleRequest(folderId, roleToAdd);
			return connectClient.PostAsync(r, HttpStatusCode.Created, ct);
		}
	}
}
