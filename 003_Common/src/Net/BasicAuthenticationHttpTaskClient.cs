/*
 * Wraps WebClient for authenticated HTTP calls. Each public method builds a fresh client through
 * CreateWebClient and starts a POST upload, a string download or a stream open. It then ties the
 * caller's CancellationToken to the client's CancelAsync for the length of the await.
 * CreateWebClient applies the credentials and a User-Agent header taken from the injected
 * configuration, and it clears the proxy for hosts that LinkLocalIdentifier reports as link-local.
 * Calls share no state except that configuration.
 */
namespace Common.Net
{
    using System;
    using System.IO;
    using System.Net;

    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Web.Net;

    internal class BasicAuthenticationHttpTaskClient : IBasicAuthenticationHttpTaskClient
    {
        private const string PostMethod = "POST";
        private readonly IWebUserAgentConfiguration userAgentConfiguration;

        public BasicAuthenticationHttpTaskClient(IWebUserAgentConfiguration userAgentConfiguration)
        {
            this.userAgentConfiguration = userAgentConfiguration;
        }

        public async Task<string> UploadStringAsync(
            Uri uri,
            NetworkCredential credentials,
            string contentData,
            CancellationToken ct)
        {
            using (var webClient = CreateWebClient(uri, credentials))
            {
                var task = webClient.UploadStringTaskAsync(uri, PostMethod, contentData);
                // The request starts before the token is registered. If the token is already
                // cancelled, Register runs CancelAsync at once. The registration is disposed
                // before the client, so a later cancel cannot reach a disposed client.
                using (ct.Register(webClient.CancelAsync))
                {
                    return await task.ConfigureAwait(false);
                }
            }
        }

        public async Task<string> UploadStringAsync(
            Uri uri,
            NetworkCredential credentials,
            string contentData,
            string contentType,
            CancellationToken ct)
        {
            using (var webClient = CreateWebClient(uri, credentials))
            {
                // The header has to be on the client before UploadStringTaskAsync is called, or
                // the request will not carry it.
                webClient.Headers.Add(HttpRequestHeader.ContentType, contentType);
            
                var task = webClient.UploadStringTaskAsync(uri, PostMethod, contentData);
                using (ct.Register(webClient.CancelAsync))
                {
                    return await task.ConfigureAwait(false);
                }
            }
        }

        public async Task<string> DownloadStringAsync(Uri uri, NetworkCredential credentials, CancellationToken ct)
        {
            using (var webClient = CreateWebClient(uri, credentials))
            {
                var downloadTask = webClient.DownloadStringTaskAsync(uri);
                using (ct.Register(webClient.CancelAsync))
                {
                    return await downloadTask.ConfigureAwait(false);
                }
            }
        }

        public async Task<Stream> OpenReadTaskAsync(Uri uri, NetworkCredential credentials, CancellationToken ct)
        {
            using (var webClient = CreateWebClient(uri, credentials))
            {
                var task = webClient.OpenReadTaskAsync(uri);
                using (ct.Register(webClient.CancelAsync))
                {
                    return await task.ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// client is set to null just before the return, which hands the object to the caller. The
        /// finally block therefore disposes it only when setup fails partway, for example when
        /// GetUserAgent throws.
        /// </summary>
        private WebClient CreateWebClient(Uri uri, ICredentials credentials)
        {
            WebClient client = null;
            try
            {
                client = new WebClient
                {
                    Credentials = credentials
                };
                RemoveProxyIfLinkLocal(uri, client);
                client.Headers.Add(HttpRequestHeader.UserAgent, this.userAgentConfiguration.GetUserAgent());

                var value = client;
                client = null;
                return value;
            }
            finally
            {
                client?.Dispose();
            }
        }

        /// <summary>
        /// Clearing Proxy makes requests to link-local hosts connect directly, bypassing any
        /// configured or default proxy. Other hosts keep WebClient's default proxy.
        /// </summary>
        private static void RemoveProxyIfLinkLocal(Uri uri, WebClient client)
        {
            if (LinkLocalIdentifier.IsAddressLinkLocal(uri.Host))
            {
                client.Proxy = null;
            }
        }
    }
}
