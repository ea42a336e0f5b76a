using System.Collections.Generic;
using NorraRia.Common;

namespace NorraRia.Inventory.Users.Private
{
    /// <summary>
    ///     Interface for parser that parses json content into 
    /// </summary>
    internal interface IUsersResponseParser
    {
        /// <summary>
        ///     Parse user response content
        /// </summary>
        /// <param name="content">The json content</param>
        /// <returns>
        ///     Response containing the found user or null if the response is not successful
        /// </returns>
        Response<UserResponseDto> ParseUserResponse(string content);

        /// <summary>
        ///     Parse user list content
        /// </summary>
        /// <param name="content">The json content</param>
        /// <returns>
        ///     Response containing the list of users or null if the response is not successful
        /// </returns>
        Response<IReadOnlyList<UserResponseDto>> ParseUsersResponse(string content);
    }
}
