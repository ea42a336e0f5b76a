namespace Common.Net
{
    using System;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Interface for a service that provides proxy information.
    /// </summary>
    public interface IProxyProvider
    {
        /// <summary>
        /// Returns the proxy configured for web requests by default.
        /// </summary>
        IWebProxy GetDefaultWebProxy();
        /// <summary>
        /// The Try prefix suggests the result may be null when no proxy applies.
        /// </summary>
        Task<Uri> TryGetProxyUriToUseAsync(Uri destinationUri, CancellationToken ct);
    }
}
