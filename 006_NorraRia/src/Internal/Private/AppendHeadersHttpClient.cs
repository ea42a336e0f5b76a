/*
 * HttpClient that adds a session header to each outgoing request when the provider supplies one,
 * and reports send failures in one form. The overridden SendAsync adds the header, calls the base
 * client, and rethrows NotSupportedException and TaskCanceledException as HttpRequestException.
 * Callers therefore need only one catch for transport errors.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;

namespace NorraRia.Internal.Private
{
    [SingleInstance]
    internal class AppendHeadersHttpClient : HttpClient, IAppendHeadersHttpClient
    {
        private readonly ISessionIdHeaderProvider sessionIdHeaderProvider;

        public AppendHeadersHttpClient(ISessionIdHeaderProvider sessionIdHeaderProvider)
        {
            this.sessionIdHeaderProvider = sessionIdHeaderProvider;

            // Requests taking longer than 20 seconds are cancelled. This surfaces as
            // TaskCanceledException, which SendAsync rethrows as HttpRequestException.
            Timeout = TimeSpan.FromSeconds(20);
        }

        public override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, 
            CancellationToken cancellationToken)
        {
            var sessionIdHeader = sessionIdHeaderProvider.GetHeader();

            if (sessionIdHeader != null)
            {
                request.Headers.Add(sessionIdHeader.Value.Key, sessionIdHeader.Value.Value);
            }

            try
            {
                return await base.SendAsync(request, cancellationToken);
            }
            catch (NotSupportedException e)
            {
                Log.Warn("Unable to send request {0}", e);
                throw new HttpRequestException(e.Message, e);
            }
            catch (TaskCanceledException e)
            {
                Log.Warn("Unable to send request {0}", e);
                throw new HttpRequestException(e.Message, e);
            }
        }
    }
}
