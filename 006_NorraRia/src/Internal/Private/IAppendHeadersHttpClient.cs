using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace NorraRia.Internal.Private
{
    /// <summary>
    /// Interface for a http client that takes care of appending headers
    /// to the request before it is sent
    /// </summary>
    /// <seealso cref="HttpClient">
    /// For description and examples of the methods below
    /// </seealso>
    internal interface IAppendHeadersHttpClient
    {
        /// <summary>
        /// Mirrors HttpClient.SendAsync; the extra headers are appended to the request before it
        /// goes out.
        /// </summary>
        Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken);
    }
}
