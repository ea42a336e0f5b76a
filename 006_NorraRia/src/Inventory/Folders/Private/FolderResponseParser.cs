/*
 * Turns bodies from the folder endpoints into Response objects. Every public method goes through
 * one of two helpers, one for a single folder and one for a list. It returns the parsed data with
 * Ok status, or ProtocolError with no data. A JSON error is logged as a warning instead of
 * reaching the caller, and a body that deserializes to null is also treated as a protocol error.
 */
using System.Collections.Generic;
using System.Linq;
using NorraRia.Common;
using Axis.Core.Logging;
using Newtonsoft.Json;

namespace NorraRia.Inventory.Folders.Private
{
    internal class FolderResponseParser : IFolderResponseParser
    {
        private readonly IJsonSerializer jsonSerializer;

        public FolderResponseParser(IJsonSerializer jsonSerializer)
        {
            this.jsonSerializer = jsonSerializer;
        }

        public Response<FolderDto> ParseGetFolderResponse(string content)
        {
            // On failure the result has ProtocolError, an empty ErrorInfo and null Data; the parse
            // details go only to the log.
            return !TryParseFolder(content, out var folder)
                ? new Response<FolderDto>(ResponseStatus.ProtocolError) 
                : new Response<FolderDto>(folder);
        }

        public Response<IReadOnlyList<FolderDto>> ParseGetFoldersResponse(string content)
        {
            // A JSON empty array parses to an empty list and still counts as success.
            return !TryParseMultipleFolders(content, out var folders)
                ? new Response<IReadOnlyList<FolderDto>>(ResponseStatus.ProtocolError) 
                : new Response<IReadOnlyList<FolderDto>>(folders);
        }

        /// <summary>
        /// Identical to ParseGetFolderResponse, so a created folder must come back in the same
        /// shape as a fetched one.
        /// </summary>
        public Response<FolderDto> ParseCreateFolderResponse(string content)
        {
            return !TryParseFolder(content, out var folder)
                ? new Response<FolderDto>(ResponseStatus.ProtocolError) 
                : new Response<FolderDto>(folder);
        }

        public Response<IReadOnlyList<FolderDto>> ParseGetRootFoldersResponse(string content)
        {
            return !TryParseMultipleFolders(content, out var folders)
                ? new Response<IReadOnlyList<FolderDto>>(ResponseStatus.ProtocolError) 
                : new Response<IReadOnlyList<FolderDto>>(folders);
        }

        public Response<IReadOnlyList<FolderDto>> ParseGetFoldersFromFolderResponse(string content)
        {
            return !TryParseMultipleFolders(content, out var folders)
                ? new Response<IReadOnlyList<FolderDto>>(ResponseStatus.ProtocolError) 
                : new Response<IReadOnlyList<FolderDto>>(folders);
        }

        public Response<FolderDto> ParseUpdateFolderResponse(string content)
        {
            return !TryParseFolder(content, out var folder)
                ? new Response<FolderDto>(ResponseStatus.ProtocolError)
                : new Response<FolderDto>(folder);
        }

        private bool TryParseFolder(string content, out FolderDto folder)
        {
            try
            {
                folder = jsonSerializer.DeserializeObject<FolderDto>(content);
                // A body of the JSON literal null deserializes to null without throwing, so this
                // check maps it to failure too.
                return folder != null;
            }
            catch (JsonException ex)
            {
                Log.Warn($"Failed to parse NorraRia folder. Error {ex}.");
                folder = null;
                return false;
            }
        }

        private bool TryParseMultipleFolders(string content, out IReadOnlyList<FolderDto> folders)
        {
            try
            {
                folders = jsonSerializer.DeserializeObject<IReadOnlyList<FolderDto>>(content);
                return folders != null;
            }
            catch (JsonException ex)
            {
                Log.Warn($"Failed to parse folders. Error {ex}.");
                // Unlike the single-folder helper, failure leaves an empty list rather than null,
                // but every caller discards it and returns no data.
                folders = Enumerable.Empty<FolderDto>().ToList().AsReadOnly();
                return false;
            }
        }
    }
}
