using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using NorraRia.Common;

namespace NorraRia.Internal
{
    // INorraRiaClient is a wrapper around HttpClient with an implementation that adds
    // appropriate authorization headers as well as general exception handling.

    // INorraRiaClient is internally implemented, as it is required for the onboarding
    // process but otherwise should only be used within the NorraRiaClient.

    interface INorraRiaClient
    {
        /// <summary>
        /// Callers get the raw HttpResponseMessage and must map its status code to a ResponseStatus
        /// themselves.
        /// </summary>
        Task<HttpResponseMessage> PostAsync(
            Request request,
            CancellationToken ct);

        Task<HttpResponseMessage> GetAsync(
            Request request,
            CancellationToken ct);

        Task<HttpResponseMessage> DeleteAsync(
            Request request,
            CancellationToken ct);

        /// <summary>
        /// The send-and-parse forms: a reply with the expected status has its JSON body parsed
        /// into T, any other status is converted by ErrorResponseStatusConverter, a body that does
        /// not parse gives ProtocolError and a failed send gives NetworkError.
        /// </summary>
        Task<Response<T>> SendGetAndParseAsync<T>(Request request, HttpStatusCode expectedStatus, CancellationToken ct)
            where T : class;

        Task<Response<T>> SendPostAndParseAsync<T>(Request request, HttpStatusCode expectedStatus, CancellationToken ct)
            where T : class;

        /// <summary>
        /// Like the send-and-parse forms, for calls whose reply body is not read.
        /// </summary>
        Task<Response> PostAsync(Request request, HttpStatusCode expectedStatus, CancellationToken ct);

        Task<Response> DeleteAsync(Request request, HttpStatusCode expectedStatus, CancellationToken ct);
    }
}
