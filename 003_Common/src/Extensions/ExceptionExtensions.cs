namespace Common.Extensions
{
    using System;
    using System.Net;

    /// <summary>
    /// Class that keeps extension methods on exceptions.
    /// </summary>
    public static class ExceptionExtensions
    {
        /// <summary>
        /// Checks if the exception, or any of its inner exceptions are of WebException type with HTTPS trust failure status type.
        /// </summary>
        /// <param name="exception">The parent exception.</param>
        /// <returns>True if exception is of type TrustFailure, false otherwise.</returns>
        public static bool IsHttpsTrustFailureException(this Exception exception)
        {
            // The walk starts at the exception itself, then follows its inner exceptions.
            var inner = exception;
            while (inner != null)
            {
                // The as-cast with null propagation lets non-web exceptions fall through as a
                // non-match.
                if ((inner as WebException)?.Status == WebExceptionStatus.TrustFailure)
                {
                    return true;
                }

                inner = inner.InnerException;
            }

            return false;
        }

        /// <summary>
        /// Checks if the exception, or any of its inner exceptions are of WebException type with timeout request details.
        /// </summary>
        /// <param name="exception">The parent exception.</param>
        /// <returns>True if the exception is request time out exception, false otherwise.</returns>
        public static bool IsTimeoutException(this Exception exception)
        {
            // Like the other checks, this one tests the exception itself before recursing
            // through the inner chain.
            if (exception is WebException webEx)
            {
                // RequestCanceled is treated as a timeout too, since a request aborted after its
                // deadline reports that status.
                if (webEx.Status == WebExceptionStatus.Timeout ||
                    webEx.Status == WebExceptionStatus.RequestCanceled)
                {
                    return true;
                }
            }

            return exception.InnerException == null ? false : IsTimeoutException(exception.InnerException);
        }

        /// <summary>
        /// Checks if the exception, or any of its inner exceptions is Web Exception with HTTP Not Found status type.
        /// </summary>
        /// <param name="exception">The parent exception.</param>
        /// <returns>True if the exception is a Not Found web request exception, false otherwise.</returns>
        public static bool IsWebExceptionWithHttpStatusNotFound(this Exception exception)
        {
            // As in IsHttpsTrustFailureException, the exception and its inner exceptions are examined.
            var inner = exception;
            while (inner != null)
            {
                if (inner is WebException webEx)
                {
                    if (webEx.Status == WebExceptionStatus.ProtocolError)
                    {
                        // A 404 is recognised only when the protocol error carries an
                        // HttpWebResponse.
                        if (webEx.Response is HttpWebResponse httpResponse)
                        {
                            if (httpResponse.StatusCode == HttpStatusCode.NotFound)
                            {
                               return true;
                            }
                        }
                    }
                }

                inner = inner.InnerException;
            }

            return false;
        }
    }
}
