/*
 * Turns folder operations into Request objects. Each method fills a FoldersApiConstants path
 * template through uriHelper.BuildEncodedUrl and pairs the URL with either JSON from
 * jsonSerializer or string.Empty. Create, update and add-role requests carry a serialized DTO, and
 * the rest carry string.Empty. The builder keeps no state beyond its two injected helpers, so its
 * methods can be called in any order.
 */
using NorraRia.Common;
using NorraRia.Internal;
using Axis.Core.Contracts;
using System.Runtime.CompilerServices;

namespace NorraRia.Folders.Private
{
	internal class FolderRequestBuilder : IFolderRequestBuilder
	{
		private readonly IJsonSerializer jsonSerializer;
		private readonly IUriHelper uriHelper;

		public FolderRequestBuilder(IUriHelper uriHelper, IJsonSerializer jsonSerializer)
		{
			this.uriHelper = uriHelper;
			this.jsonSerializer = jsonSerializer;
		}

		public Request BuildGetFolderRequest(string id)
		{
			// Only this builder method checks its argument. The others take ids as given, and
			// FoldersClient checks those ids before calling them.
			Parameter.RequiresNotNullOrWhiteSpace(id);

			var url = uriHelper.BuildEncodedUrl(FoldersApiConstants.GetFolderPath, id);
			return new Request(url, string.Empty);
		}

		public Request BuildGetFoldersRequest()
		{
			var url = uriHelper.BuildEncodedUrl(FoldersApiConstants.GetUsersFoldersPath);
			return new Request(url, string.Empty);
		}

		public Request BuildCreateFolderRequest(FolderToCreateDto folderDto)
		{
			var url = uriHelper.BuildEncodedUrl(FoldersApiConstants.CreateFolderPath);
			var json = jsonSerializer.SerializeObject(folderDto);
			return new Request(url, json);
		}

		public Request BuildGetRootFoldersRequest()
		{
			var url = uriHelper.BuildEncodedUrl(FoldersApiConstants.GetRootFoldersPath);
			return new Request(url, string.Empty);
		}

		public Request BuildGetFoldersFromFolderRequest(string id, bool recursive)
		{
			// recursive.ToString() gives "True" or "False", the value of the recursive query
			// parameter, for example "/folders/abc/folders?recursive=False".
			var url = uriHelper.BuildEncodedUrl(FoldersApiConstants.GetFoldersFromFolderPath, id, recursive.ToString());
			return new Request(url, string.Empty);
		}

		public Request BuildUpdateFolderRequest(string id, FolderToUpdateDto folderDto)
		{
			// id goes into the URL, not the payload; folderDto holds only the new name and parent.
			var url = uriHelper.BuildEncodedUrl(FoldersApiConstants.UpdateFolderPath, id);
			var json = jsonSerializer.SerializeObject(folderDto);
			return new Request(url, json);
		}

		public Request BuildDeleteFolderRequest(string folderId)
		{
			var url = uriHelper.BuildEncodedUrl(FoldersApiConstants.DeleteFolderPath, folderId);
			return new Request(url, string.Empty);
		}

		public Request BuildGetRolesRequest(string folderId)
		{
			var url = uriHelper.BuildEncodedUrl(FoldersApiConstants.GetRolesPath, folderId);
			return new Request(url, string.Empty);
		}

		public Request BuildAddRoleRequest(string folderId, RoleToAddDto roleToAdd)
		{
			var url = uriHelper.BuildEncodedUrl(FoldersApiConstants.AddRolePath, folderId);
			// The folder id goes into the URL, and roleToAdd is serialized as the JSON payload.
			var json = jsonSerializer.SerializeObject(roleToAdd);
			return new Request(url, json);
		}
	}
}
