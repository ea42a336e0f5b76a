using System.Threading.Tasks;
using Axis.Web;
using Axis.Web.Requests;
using Axis.Web.Sites.Rest;

namespace CameraCompanion.Sites.WebApiWrapper.Private
{
    /// <summary>
    /// A convenience wrapper for web requests using Axis Web Client for ACC with connection verification and error handling.
    /// </summary>
    internal static class AccAxisWebRequestWrapper
    {
        /// <summary>
        /// Send the request asynchronously and throws an exception if the request contains any errors.
        /// Can be used for requests where response body data is needed.
        /// </summary>
        /// <typeparam name="T">The body data is to by cast into.</typeparam>
        /// <param name="request">The request that is to be sent.</param>
        /// <exception cref="InvalidCredentialsWebException">If Invalid credentials.</exception>
        /// <exception cref="AxisWebProtocolException">If HTTP protocol errors.</exception>
        /// <exception cref="NoContactWebException">If device unreachable.</exception>
        /// <exception cref="AxisWebException">For all other request errors.</exception>
        public static async Task<Response<T>> SendRequestAndThrowIfErrorsAsync<T>(Task<Response<T>> request) where T : class
        {
            // Awaiting here lets exceptions thrown by the request itself propagate unchanged; only
            // error responses are mapped below.
            Response<T> response = await request;

            // Responses without an error are returned as is, whatever their status.
            if (response.HasError)
            {
                // Maps the failure status to a typed exception so callers can catch credential,
                // protocol and reachability failures separately; any other status falls to the
                // general AxisWebException.
                switch (response.Status)
                {
                    case ResponseStatus.InvalidCredentials:
                        throw new InvalidCredentialsWebException(response.ErrorInfo);
                    case ResponseStatus.HttpProtocolError:
                        throw new AxisWebProtocolException(response.ErrorInfo);
                    case ResponseStatus.NoContact:
                        throw new NoContactWebException(response.ErrorInfo);
                    default:
                        throw new AxisWebException(response.ErrorInfo);
                }
            }

            return response;
        }

        /// <summary>
        /// Send the request asynchronously and throws an exception if the request contains any errors.
        /// Can be used for requests where no response body data is needed, e.g. for a put request with
        /// no content body.
        /// </summary>
        /// <param name="request">The request that is to be sent.</param>
        /// <exception cref="InvalidCredentialsWebException">If Invalid credentials.</exception>
        /// <exception cref="AxisWebProtocolException">If HTTP protocol errors.</exception>
        /// <exception cref="NoContactWebException">If device unreachable.</exception>
        /// <exception cref="AxisWebException">If a request internal error occured.</exception>
        public static async Task<Response> SendRequestAndThrowIfErrorsAsync(Task<Response> request)
        {
            // Same mapping as the generic overload, for requests whose body is not read.
            Response response = await request;

            if (response.HasError)
            {
                switch (response.Status)
                {
                    case ResponseStatus.InvalidCredentials:
                        throw new InvalidCredentialsWebException(response.ErrorInfo);
                    case ResponseStatus.HttpProtocolError:
                        throw new AxisWebProtocolException(response.ErrorInfo);
                    case ResponseStatus.NoContact:
                        throw new NoContactWebException(response.ErrorInfo);
                    default:
                        // Every unlisted error status, including internal request failures, ends
                        // here.
                        throw new AxisWebException(response.ErrorInfo);
                }
            }

            return response;
        }
    }
}
