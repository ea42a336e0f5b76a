namespace Common.Net
{
    using System;
    using System.IO;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Performs http requests with the option to set basic authentication credentials.
    /// </summary>
    internal interface IBasicAuthenticationHttpTaskClient
    {
        /// <summary>
        /// Sends data using an HTTP POST operation with basic authentication and returns a response as a <see cref="Task{String}"/>.
        /// </summary>
        /// <param name="uri">The <see cref="Uri"/> used to send the data.</param>
        /// <param name="credentials">The credentials used for basic authentication.</param>
        /// <param name="contentData">The data to send (Default content type: "application/x-www-form-urlencoded")</param>
        /// <param name="ct">The cancellation token used to cancel the task.</param>
        /// <exception cref="ArgumentNullException">Thrown when <paramref name="uri"/> is null.</exception>
        /// <exception cref="WebException">Thrown on error due to unreachable resource, invalid response or cancellation.</exception>
        Task<string> UploadStringAsync(Uri uri, NetworkCredential credentials, string contentData, CancellationToken ct);

        /// <summary>
        /// Sends data using an HTTP POST operation with basic authentication and returns a response as a <see cref="Task{String}"/>.
        /// </summary>
        /// <param name="uri">The <see cref="Uri"/> used to send the data.</param>
        /// <param name="credentials">The credentials used for basic authentication.</param>
        /// <param name="contentData">The data to send (Default content type: "application/x-www-form-urlencoded")</param>
        /// <param name="contentType">The content-type replacement for default ("application/x-www-form-urlencoded").</param>
        /// <param name="ct">The cancellation token used to cancel the task.</param>
        /// <exception cref="ArgumentNullException">Thrown when <paramref name="uri"/> is null.</exception>
        /// <exception cref="WebException">Thrown on error due to unreachable resource, invalid response or cancellation.</exception>
        Task<string> UploadStringAsync(Uri uri, NetworkCredential credentials, string contentData, string contentType, CancellationToken ct);

        /// <summary>
        /// Downloads the resource at the given URI and returns it as a string.
        /// </summary>
        /// <param name="uri">The URI to download from.</param>
        /// <param name="credentials">The credentials used for basic authentication.</param>
        /// <param name="ct">The cancellation token used to cancel the task.</param>
        /// <returns>A task containing the content of the resource as a string.</returns>
        Task<string> DownloadStringAsync(Uri uri, NetworkCredential credentials, CancellationToken ct);

        /// <summary>
        /// Opens a readable <see cref="Stream"/> from a resource at the requested location.
        /// </summary>
        /// <param name="uri">The <see cref="Uri"/> from which the resource will be read.</param>
        /// <param name="credentials">The credentials for basic authentication.</param>
        /// <param name="ct">The cancellation token used to cancel the task.</param>
        /// <exception cref="WebException">Thrown on error due to unreachable resource, invalid response or cancellation.</exception>
        /// <returns>A stream containing the read response.</returns>
        Task<Stream> OpenReadTaskAsync(Uri uri, NetworkCredential credentials, CancellationToken ct);
    }
}
