/*
 * Wraps the folders client so that callers get domain Folders and fallback values instead of error
 * results. Each method makes one client call, checks HasError, logs a failure with status and
 * error info and returns a fallback. On error, listing returns an empty list, create and update
 * return null, and remove returns false. Successful DTOs pass through FolderDtoConverter. Names
 * and ids are checked for null or whitespace before any client call, but parentId is never
 * checked.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using NorraRia.Folders;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Common.Extensions;

namespace CameraCompanion.NorraRia.Folders.Private
{
    internal class FoldersService : IFoldersService
    {
        private readonly IFoldersClient foldersClient;

        public FoldersService(IFoldersClient foldersClient)
        {
            this.foldersClient = foldersClient;
        }

		public async Task<IReadOnlyList<Folder>> GetAllFoldersAsync(CancellationToken ct)
        {
            var result = await foldersClient.GetFoldersAsync(ct);
            if (result.HasError)
            {
                Log.Error(string.Format(CultureInfo.InvariantCulture,
                    "Failed to get folders. Status Code: {0}, Error {1}", result.Status, result.ErrorInfo));
                // A failed fetch and an account with no folders both yield an empty list, so
                // callers cannot tell them apart.
                return Enumerable.Empty<Folder>().ToReadOnlyList();
            }
            return result.Data.Select(FolderDtoConverter.ConvertFolder).ToReadOnlyList();
        }

		/// <summary>
		/// parentId defaults to null and is forwarded to the client unchanged. It sits after ct
		/// because optional parameters must come last.
		/// </summary>
		public async Task<Folder> CreateFolderAsync(string name, CancellationToken ct, string parentId = null)
        {
            Parameter.RequiresNotNullOrWhiteSpace(name, nameof(name));

            var result = await foldersClient.CreateFolderAsync(name, parentId, ct);
            if (result.HasError)
            {
                Log.Error(string.Format(CultureInfo.InvariantCulture,
                    "Failed to create folder. Status Code: {0}, Error {1}", result.Status, result.ErrorInfo));
                // Null marks a failure that has already been logged, so callers must check for it
                // before using the folder.
                return null;
            }
            return FolderDtoConverter.ConvertFolder(result.Data);
        }

		public async Task<Folder> UpdateFolderAsync(string id, string name, string parentId, CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(id, nameof(id));
            Parameter.RequiresNotNullOrWhiteSpace(name, nameof(name));

            var result = await foldersClient.UpdateFolderAsync(id, name, parentId, ct);
            if (result.HasError)
            {
                Log.Error(string.Format(CultureInfo.InvariantCulture,
                    "Failed to update folder. Status Code: {0}, Error: {1}", result.Status, result.ErrorInfo));
                return null;
            }
            return FolderDtoConverter.ConvertFolder(result.Data);
        }

        /// <summary>
        /// Returns true only when the client reports no error; the delete response carries no data
        /// to convert.
        /// </summary>
        public async Task<bool> RemoveFolderAsync(string id, CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(id, nameof(id));

            var result = await foldersClient.DeleteFolderAsync(id, ct);
            if (result.HasError)
            {
                Log.Error($"Could not remove folder with id {id} from NorraRia.");
                return false;
            }
            return true;
        }
    }
}
