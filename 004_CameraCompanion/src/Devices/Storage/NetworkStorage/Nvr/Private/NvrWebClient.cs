/*
 * Performs authenticated GET requests to an NVR and returns the response body as a string. A
 * WebException is logged and mapped to an NVR exception: a cancelled request becomes
 * NvrNoContactException, an HTTP 401 becomes NvrInvalidCredentialsException, and anything else
 * becomes NvrException. Other exception types pass through unchanged.
 */
namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private
{
    using Axis.Core.Logging;

    using global::Common.Net;

    using System;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;
    using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Exceptions;

    internal class NvrWebClient : INvrWebClient
    {
        private readonly IBasicAuthenticationWebTaskClient webTaskClient;
       
        public NvrWebClient(IBasicAuthenticationWebTaskClient webTaskClient)
        {
            this.webTaskClient = webTaskClient;
        }

        public async Task<string> GetNvrStringAsync(
            Uri request,
            NetworkCredential credentials,
            CancellationToken ct,
            TimeSpan? timeout = null)
        {
            try
            {
                var response = await this.webTaskClient.GetStringAsync(request, credentials, ct, timeout);
                return response;
            }
            catch (WebException exc)
            {
                Log.Warn($"Request failed: {request}");

                // The status is checked before the HTTP response, so a cancelled request is
                // reported as no contact even if a response object exists.
                if (exc.Status == WebExceptionStatus.RequestCanceled)
                {
                    throw new NvrNoContactException(exc.Message, exc);
                }

                // Only a 401 from an HTTP response counts as bad credentials. Other status codes
                // fall through to the general NvrException.
                if (exc.Response is HttpWebResponse response && response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    // Wrong credentials
                    throw new NvrInvalidCredentialsException(exc.Message, exc);
                }

                // The NVR is most likely not an Telvonex camera or does not have the correct API
                throw new NvrException(exc.Message, exc);
            }
        }
    }
}
