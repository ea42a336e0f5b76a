/*
 * Turns user endpoint bodies into Response objects holding one user or a list. Both public methods
 * return the parsed data with Ok status, or ProtocolError with no data when the JSON fails to
 * parse or comes out null. Parse errors are logged as warnings.
 */
using System.Collections.Generic;
using NorraRia.Common;
using Axis.Core.Logging;
using Newtonsoft.Json;

namespace NorraRia.Inventory.Users.Private
{
    internal class UsersResponseParser : IUsersResponseParser
    {
        private readonly IJsonSerializer jsonSerializer;

        public UsersResponseParser(IJsonSerializer jsonSerializer)
        {
            this.jsonSerializer = jsonSerializer;
        }

        public Response<UserResponseDto> ParseUserResponse(string content)
        {
            return !TryParseUser(content, out var userResponseDto)
                ? new Response<UserResponseDto>(ResponseStatus.ProtocolError) 
                : new Response<UserResponseDto>(userResponseDto);
        }

        public Response<IReadOnlyList<UserResponseDto>> ParseUsersResponse(string content)
        {
            return !TryParseUsers(content, out var users)
                ? new Response<IReadOnlyList<UserResponseDto>>(ResponseStatus.ProtocolError) 
                : new Response<IReadOnlyList<UserResponseDto>>(users);
        }

        private bool TryParseUser(string content, out UserResponseDto userResponseDto)
        {
            try
            {
                userResponseDto = jsonSerializer.DeserializeObject<UserResponseDto>(content);
                // A JSON null body yields null without an exception, and this check turns that
                // into failure.
                return userResponseDto != null;
            }
            catch (JsonException ex)
            {
                Log.Warn($"Failed to parse NorraRia user. Error {ex}.");
                userResponseDto = null;
                return false;
            }
        }

        private bool TryParseUsers(string content, out IReadOnlyList<UserResponseDto> users)
        {
            try
            {
                users = jsonSerializer.DeserializeObject<IReadOnlyList<UserResponseDto>>(content);
                return users != null;
            }
            catch (JsonException ex)
            {
                Log.Warn($"Failed to parse NorraRia users. Error {ex}.");
                // Failure leaves null here, whereas the folder parser leaves an empty list; the
                // caller drops the value in both cases.
                users = null;
                return false;
            }
        }
    }
}
