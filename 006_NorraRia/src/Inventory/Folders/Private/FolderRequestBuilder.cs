/*
 * Turns folder operations into Request objects by filling a path template through the URI helper.
 * Create and update also serialize the given DTO as the body. Several operations share one path,
 * so the verb the sender uses decides what the service does.
 */
using NorraRia.Common;
using NorraRia.Internal;
using Axis.Core.Contracts;

namespace NorraRia.Inventory.Folders.Private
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
            // Rejects a null or blank id before any URL is built.
            Parameter.RequiresNotNullOrWhiteSpace(id);

            var uri = uriHelper.BuildEncodedUrl("/folders/{0}", id);

            return new Request(uri);
        }

        public Request BuildGetFoldersRequest()
        {
            // Same path as create; only the body and the sender's verb tell listing from creating.
            var uri = uriHelper.BuildEncodedUrl("/folders");

            return new Request(uri);
        }

        public Request BuildCreateFolderRequest(FolderToCreateDto folderDto)
        {
            var uri = uriHelper.BuildEncodedUrl("/folders");
            var body = jsonSerializer.SerializeObject(folderDto);

            return new Request(uri, body);
        }

        public Request BuildGetRootFoldersRequest()
        {
            // Top-level folders have their own path, with no id and no recursive flag.
            var uri = uriHelper.BuildEncodedUrl("/folders/root/folders");

            return new Request(uri);
        }

        public Request BuildGetFoldersFromFolderRequest(string id, bool recursive)
        {
            // bool.ToString gives "True" or "False", passed as the value of the recursive query
            // parameter.
            var uri = uriHelper.BuildEncodedUrl("/folders/{0}/folders?recursive={1}", id, recursive.ToString());

            return new Request(uri);
        }

        public Request BuildUpdateFolderRequest(string id, FolderToUpdateDto folderDto)
        {
            // Update shares the single-folder path with get and delete; of the three, only update
            // carries a body.
            var uri = uriHelper.BuildEncodedUrl("/folders/{0}", id);
            var body = jsonSerializer.SerializeObject(folderDto);

            return new Request(uri, body);
        }

        public Request BuildDeleteFolderRequest(string folderId)
        {
            var uri = uriHelper.BuildEncodedUrl("/folders/{0}", folderId);

            return new Request(uri);
        }
    }
}
