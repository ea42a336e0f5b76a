/*
 * Maps an HTTP error status to the ResponseStatus member of the same name.
 */
using NorraRia.Inventory;
using System.Net;

namespace NorraRia.Internal
{
    public static class ErrorResponseStatusConverter
    {
        public static ResponseStatus Convert(HttpStatusCode statusCode)
        {
            switch (statusCode)
            {
                case HttpStatusCode.BadRequest:
                    return ResponseStatus.BadRequest;
                case HttpStatusCode.Unauthorized:
                    return ResponseStatus.Unauthorized;
                case HttpStatusCode.NotFound:
                    return ResponseStatus.NotFound;
                case HttpStatusCode.PreconditionFailed:
                    return ResponseStatus.PreconditionFailed;
                case HttpStatusCode.Conflict:
                    return ResponseStatus.Conflict;
                // Only 400, 401, 404, 409 and 412 have their own members. Any other code, success
                // codes included, falls through to UnexpectedStatusCode, so 403 Forbidden maps
                // here.
                default:
                    return ResponseStatus.UnexpectedStatusCode;
            }
        }

    }
}
