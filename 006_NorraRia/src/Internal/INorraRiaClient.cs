using System.Diagnostics.CodeAnalysis;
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
    }
}
