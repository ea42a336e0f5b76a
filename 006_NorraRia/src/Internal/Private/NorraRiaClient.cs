using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using NorraRia.Common;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;

namespace NorraRia.Internal.Private
{
    /// <summary>
    /// One shared instance; every call goes through the same header-appending client.
    /// </summary>
    [SingleInstance]
    internal class NorraRiaClient : INorraRiaClient
    {
        private const string MediaType = "application/json";

        private readonly IAppendHeadersHttpClient client;

        public NorraRiaClient(IAppendHeadersHttpClient client)
        {
            this.client = client;
        }

        /// <summary>
        /// Sends the request payload as UTF-8 JSON; a null or empty payload sends a POST with no
        /// body.
        /// </summary>
        public async Task<HttpResponseMessage> PostAsync(Request request, CancellationToken ct)
        {
            // The request message is disposed when the send completes; the response is returned
            // undisposed and belongs to the caller.
            using (var requestMessage = new HttpRequestMessage(HttpMethod.Post, request.Uri))
            {
                if (!string.IsNullOrEmpty(request.Payload))
                {
                    requestMessage.Content = new StringContent(request.Payload, Encoding.UTF8, MediaType);
                }

                // Content prints as its type name rather than the JSON text, so the payload itself
                // is never written to the log.
                Log.Debug($"POST: Uri: {requestMessage.RequestUri} Data: {requestMessage.Content}");

                return await client.SendAsync(requestMessage, ct);
            }
        }

        public async Task<HttpResponseMessage> GetAsync(Request request, CancellationToken ct)
        {
            using (var requestMessage = new HttpRequestMessage(HttpMethod.Get, request.Uri))
            {
                Log.Debug($"GET: Uri: {requestMessage.RequestUri}");

                return await client.SendAsync(requestMessage, ct);
            }
        }

        public async Task<HttpResponseMessage> DeleteAsync(Request request, CancellationToken ct)
        {
            using (var requestMessage = new HttpRequestMessage(HttpMethod.Delete, request.Uri))
            {
                Log.Debug($"DELETE: Uri: {requestMessage.RequestUri}");

                return await client.SendAsync(requestMessage, ct);
            }
        }
    }
}
