/*
 * Maps an HTTP status code to a ResponseStatus: any 2xx code becomes Ok, five client error codes
 * get their own value, and everything else is reported as unexpected.
 */
using System.Net;
using NorraRia.Inventory;

namespace NorraRia.Internal
{
    public static class ResponseStatusConverter
    {
        public static ResponseStatus Convert(HttpStatusCode statusCode)
        {
            // The upper bound is exclusive, so 204 gives Ok but 300 does not.
            if (statusCode >= HttpStatusCode.OK
                && statusCode < (HttpStatusCode)300)
            {
                return ResponseStatus.Ok;
            }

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
                // For example, 403 or 500 land here.
                default:
                    return ResponseStatus.UnexpectedStatusCode;
            }
        }
    }
}
