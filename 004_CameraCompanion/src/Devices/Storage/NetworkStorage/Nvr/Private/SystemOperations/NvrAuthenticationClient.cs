/*
 * Checks whether credentials are accepted by an NVR by requesting its firmware version. Both
 * public methods build the version request URI through INvrInfoRequestBuilder, one from a Device
 * and one from an address and port, and then share a single check that sends the request with the
 * given credential. An HTTP 401 reply yields false and a parsable version yields true. An empty
 * version raises a protocol exception, and other web failures are wrapped in NvrException.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private.NvrInformation;
using Common.Net;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Exceptions;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private.SystemOperations
{
    internal class NvrAuthenticationClient : INvrAuthenticationClient
    {
        private readonly IBasicAuthenticationWebTaskClient webTaskClient;
        private readonly INvrInfoRequestBuilder nvrInfoRequestBuilder;

        public NvrAuthenticationClient(IBasicAuthenticationWebTaskClient webTaskClient, INvrInfoRequestBuilder nvrInfoRequestBuilder)
        {
            this.webTaskClient = webTaskClient;
            this.nvrInfoRequestBuilder = nvrInfoRequestBuilder;
        }

        public async Task<bool> IsAuthenticationValidAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            Log.Info($"Contacting NVR {device} to determine valid credentials.");

            var getVersionRequest = await this.nvrInfoRequestBuilder.CreateGetVersionRequestAsync(device);
            // The Device overload authenticates with the credentials stored on the Device itself.
            return await CheckAuthenticationAsync(device.Credentials, ct, getVersionRequest);
        }

        public async Task<bool> IsAuthenticationValidAsync(string address, int port, NetworkCredential credential, CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(address, nameof(address));
            // A port of 0 or below fails the contract check before any request is made.
            Parameter.Requires(port > 0, nameof(port));
            Log.Info($"Contacting NVR {address}:{port} to determine valid credentials.");

            var getVersionRequest = await this.nvrInfoRequestBuilder.CreateGetVersionRequestAsync(address, port);
            return await CheckAuthenticationAsync(credential, ct, getVersionRequest);
        }

        private async Task<bool> CheckAuthenticationAsync(NetworkCredential credential, CancellationToken ct, Uri request)
        {
            try
            {
                var responseContent = await this.webTaskClient.GetStringAsync(request, credential, ct);
                // A version that renders as empty or whitespace is treated as a malformed reply
                // and thrown rather than returned as false. This lets callers tell a bad response
                // apart from rejected credentials.
                if (string.IsNullOrWhiteSpace(NvrInfoParser.ParseGetVersionResponse(responseContent).ToString()))
                {
                    throw new NvrProtocolException($"Firmware version is empty.\n{responseContent}");
                }

                return true;
            }
            catch (WebException e)
            {
                // Only a 401 Unauthorized maps to false. Any other web failure, such as a timeout
                // or a 403, is rethrown wrapped.
                if (IsInvalidCredentials(e))
                {
                    return false;
                }

                throw new NvrException($"Failed to communicate with ACR: {request.Host}.", e);
            }
        }

        private static bool IsInvalidCredentials(WebException e)
        {
            // Status and Response are checked before the cast, so a WebException that carries no
            // response, such as a connection failure, never counts as invalid credentials.
            return e.Status == WebExceptionStatus.ProtocolError && e.Response != null
                   && ((HttpWebResponse)e.Response).StatusCode == HttpStatusCode.Unauthorized;
        }
    }
}
