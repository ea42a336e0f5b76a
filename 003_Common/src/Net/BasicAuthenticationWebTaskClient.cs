namespace Common.Net
{
    using System;
    using System.IO;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// HTTP GET and POST with basic credentials through <see cref="IBasicAuthenticationHttpTaskClient"/>,
    /// with an optional timeout. A cancelled call throws <see cref="OperationCanceledException"/>; a
    /// call that runs out of time throws <see cref="WebException"/> with status Timeout.
    /// </summary>
    internal class BasicAuthenticationWebTaskClient : IBasicAuthenticationWebTaskClient
    {
        private readonly IBasicAuthenticationHttpTaskClient httpTaskClient;

        public BasicAuthenticationWebTaskClient(IBasicAuthenticationHttpTaskClient httpTaskClient)
        {
            this.httpTaskClient = httpTaskClient;
        }

        public Task<string> PostStringAsync(Uri uri, string contentData, CancellationToken ct, TimeSpan? httpTimeout = null) =>
            PostStringAsync(uri, contentData, null, ct, httpTimeout);

        public Task<string> PostStringAsync(Uri uri, string contentData, NetworkCredential credentials, CancellationToken ct, TimeSpan? httpTimeout = null) =>
            RunAsync(token => httpTaskClient.UploadStringAsync(uri, credentials, contentData, token), ct, httpTimeout);

        public Task<string> PostStringAsync(Uri uri, string contentData, NetworkCredential credentials, string contentType, CancellationToken ct, TimeSpan? httpTimeout = null) =>
            RunAsync(token => httpTaskClient.UploadStringAsync(uri, credentials, contentData, contentType, token), ct, httpTimeout);

        public Task<string> GetStringAsync(Uri uri, CancellationToken ct, TimeSpan? httpTimeout = null) =>
            GetStringAsync(uri, null, ct, httpTimeout);

        public Task<string> GetStringAsync(Uri uri, NetworkCredential credentials, CancellationToken ct, TimeSpan? httpTimeout = null) =>
            RunAsync(token => httpTaskClient.DownloadStringAsync(uri, credentials, token), ct, httpTimeout);

        public Task<Stream> OpenReadTaskAsync(Uri monitorUrl, NetworkCredential credentials, CancellationToken ct, TimeSpan? httpTimeout = null) =>
            RunAsync(token => httpTaskClient.OpenReadTaskAsync(monitorUrl, credentials, token), ct, httpTimeout);

        private static async Task<T> RunAsync<T>(Func<CancellationToken, Task<T>> request, CancellationToken ct, TimeSpan? httpTimeout)
        {
            ct.ThrowIfCancellationRequested();
            using (var timeoutSource = CancellationTokenSource.CreateLinkedTokenSource(ct))
            {
                if (httpTimeout.HasValue)
                {
                    timeoutSource.CancelAfter(httpTimeout.Value);
                }

                try
                {
                    return await request(timeoutSource.Token).ConfigureAwait(false);
                }
                catch (WebException e) when (e.Status == WebExceptionStatus.RequestCanceled && timeoutSource.IsCancellationRequested)
                {
                    ct.ThrowIfCancellationRequested();
                    throw new WebException("The request timed out.", e, WebExceptionStatus.Timeout, null);
                }
            }
        }
    }
}
