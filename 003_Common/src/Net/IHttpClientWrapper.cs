namespace Common.Net
{
    using System;
    using System.Net;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// A wrapper for an Http client or several.
    /// </summary>
    public interface IHttpClientWrapper
    {
        /// <summary>
        /// Performs an HTTP POST against the specified <see cref="Uri"/>. Logs query.
        /// </summary>
        /// <param name="uri">The Uri the request is sent to.</param>
        /// <param name="credentials">The credentials used for basic authentication.</param>
        /// <param name="jsonData">The Json Content to send.</param>
        /// <param name="ct">Cancellation token used to cancel task.</param>
        /// <exception cref="ArgumentNullException">Thrown when parameter is null.</exception>
        /// <exception cref="HttpRequestException">Thrown if request is canceled.</exception>
        /// <returns>Http Response from the Uri.</returns>
        Task<HttpResponseMessage> PostStringAsync(Uri uri, NetworkCredential credentials, string jsonData, CancellationToken ct);

        /// <summary>
        /// Sends a GET request to the specified Uri as an asynchronous operation.
        /// </summary>
        /// <param name="uri">The Uri the request is sent to.</param>
        /// <param name="credentials">The credentials used for basic authentication.</param>
        /// <param name="ct">Cancellation token used to cancel task.</param>
        /// <returns>Task representing asynchronous operation.</returns>
        /// <exception cref="ArgumentNullException">Thrown when parameter is null.</exception>
        /// <exception cref="HttpRequestException">Thrown if request is canceled.</exception>
        Task<string> GetStringAsync(Uri uri, NetworkCredential credentials, CancellationToken ct);

        /// <summary>
        /// Sends a GET request to the specified Uri as an asynchronous operation.
        /// </summary>
        /// <param name="uri">The Uri the request is sent to.</param>
        /// <param name="ct">Cancellation token used to cancel task.</param>
        /// <returns>Task representing asynchronous operation.</returns>
        /// <exception cref="ArgumentNullException">Thrown when parameter is null.</exception>
        /// <exception cref="HttpRequestException">Thrown if request is canceled.</exception>
        Task<string> GetStringAsync(Uri uri, CancellationToken ct);

        /// <summary>
        /// Performs an HTTP DELETE against the specified Uri. Logs query.
        /// </summary>
        /// <param name="uri">The Uri the request is sent to.</param>
        /// <param name="credentials">The credentials used for basic authentication.</param>
        /// <param name="ct">Cancellation token used to cancel task.</param>
        /// <exception cref="ArgumentNullException">Thrown when parameter is null.</exception>
        /// <exception cref="HttpRequestException">Thrown if request is canceled.</exception>
        /// <returns>Http Response from the Uri.</returns>
        Task<HttpResponseMessage> DeleteStringAsync(Uri uri, NetworkCredential credentials, CancellationToken ct);
    }
}
