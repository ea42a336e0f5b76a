/*
 * Sends Request objects as JSON HTTP calls through the header-appending client and offers helpers
 * that turn the reply into a Response. The plain GET, POST and DELETE methods build a request
 * message, log it, send it and return the raw HttpResponseMessage, which the caller then owns. The
 * helper overloads wrap one of these in a delegate and pass it, with the expected status, to a
 * shared routine. That routine maps status codes, deserializes bodies when data is wanted, and
 * converts parse and transport failures into responses.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using NorraRia.Common;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using Newtonsoft.Json;

namespace NorraRia.Internal.Private
{
    [SingleInstance]
    internal class NorraRiaClient : INorraRiaClient
    {
        private const string MediaType = "application/json";

        private readonly IAppendHeadersHttpClient client;
        private readonly IJsonSerializer jsonSerializer;

        public NorraRiaClient(IAppendHeadersHttpClient client, IJsonSerializer jsonSerializer)
        {
            this.client = client;
            this.jsonSerializer = jsonSerializer;
        }

        public async Task<HttpResponseMessage> PostAsync(Request request, CancellationToken ct)
        {
            // The request message is disposed when the using block ends, after the send has
            // completed; the response itself is not disposed here.
            using (var requestMessage = new HttpRequestMessage(HttpMethod.Post, request.Uri))
            {
                // A null or empty payload leaves Content unset, so such a POST goes out with no
                // body and no JSON content type.
                if (!string.IsNullOrEmpty(request.Payload))
                {
                    requestMessage.Content = new StringContent(request.Payload, Encoding.UTF8, MediaType);
                }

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

        public Task<Response<T>> SendGetAndParseAsync<T>(Request request, HttpStatusCode expectedStatus, CancellationToken ct)
            where T : class
        {
            return SendAndParseAsync<T>(() => GetAsync(request, ct), expectedStatus);
        }

        public Task<Response<T>> SendPostAndParseAsync<T>(Request request, HttpStatusCode expectedStatus, CancellationToken ct)
            where T : class
        {
            return SendAndParseAsync<T>(() => PostAsync(request, ct), expectedStatus);
        }

        /// <summary>
        /// This overload calls the two-argument PostAsync inside the lambda, which returns the raw
        /// response rather than recursing.
        /// </summary>
        public Task<Response> PostAsync(Request request, HttpStatusCode expectedStatus, CancellationToken ct)
        {
            return SendAsync(() => PostAsync(request, ct), expectedStatus);
        }

        public Task<Response> DeleteAsync(Request request, HttpStatusCode expectedStatus, CancellationToken ct)
        {
            return SendAsync(() => DeleteAsync(request, ct), expectedStatus);
        }

        private static async Task<Response> SendAsync(Func<Task<HttpResponseMessage>> send, HttpStatusCode expectedStatus)
        {
            try
            {
                // The response is disposed here because only its status code is needed.
                using (var response = await send())
                {
                    // Success needs an exact match: if Accepted is expected, a 200 OK still goes
                    // through the error converter.
                    return response.StatusCode == expectedStatus
                        ? new Response(Inventory.ResponseStatus.Ok)
                        : new Response(ErrorResponseStatusConverter.Convert(response.StatusCode));
                }
            }
            catch (HttpRequestException e)
            {
                return new Response(e);
            }
        }

        private async Task<Response<T>> SendAndParseAsync<T>(Func<Task<HttpResponseMessage>> send, HttpStatusCode expectedStatus)
            where T : class
        {
            try
            {
                using (var response = await send())
                {
                    // A status mismatch returns before the body is read, so error bodies never
                    // reach the deserializer.
                    if (response.StatusCode != expectedStatus)
                    {
                        return new Response<T>(ErrorResponseStatusConverter.Convert(response.StatusCode));
                    }

                    var content = await response.Content.ReadAsStringAsync();
                    var data = jsonSerializer.DeserializeObject<T>(content);
                    // A literal null body parses without error but carries no data.
                    return data != null ? new Response<T>(data) : new Response<T>(Inventory.ResponseStatus.ProtocolError);
                }
            }
            catch (JsonException e)
            {
                // Parse failures are logged with the target type name and reported as
                // ProtocolError, the same status as a null body.
                Log.Warn($"Failed to parse NorraRia {typeof(T).Name}. Error {e}.");
                return new Response<T>(Inventory.ResponseStatus.ProtocolError);
            }
            catch (HttpRequestException e)
            {
                // Transport errors, including timeouts that the HTTP client rethrows, are wrapped
                // together with the exception itself.
                return new Response<T>(e);
            }
        }
    }
}
