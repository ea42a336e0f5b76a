/*
 * Fetches a gateway certificate from an NVR device over HTTP and returns its thumbprint.
 * GetThumbprintAsync looks up the device's connection info in the cache and builds the request
 * URI. It then polls the endpoint every 500 ms until it gets a body, the 30-second deadline passes
 * or the caller cancels. The JSON body is parsed into GetGatewayCertificateResponse, and the
 * certificate's ASCII bytes go to CertificateHelper for thumbprint extraction. Every failure is
 * logged and returned as the shared failed response.
 */
using System;
using System.Globalization;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Logging;
using CameraCompanion.Common.Delay;
using CameraCompanion.Common.Service;
using CameraCompanion.Devices;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.SetupWizard.Https;
using Common.Net;
using Newtonsoft.Json;

namespace CameraCompanion.SecurityMode.Private
{
    internal class GatewayCertificateClient : IGatewayCertificateClient
    {
        private readonly IDeviceConnectionInfoCache deviceConnectionInfoCache;
        private readonly IHttpClientWrapper httpClientWrapper;
        private readonly IDelayService delayService;
        /// <summary>
        /// Overall deadline for all polling attempts together, not per request.
        /// </summary>
        private readonly TimeSpan getCertificateTimeout = TimeSpan.FromSeconds(30);
        private readonly TimeSpan getCertificatePollInterval = TimeSpan.FromMilliseconds(500);

        public GatewayCertificateClient(
            IDeviceConnectionInfoCache deviceConnectionInfoCache,
            IHttpClientWrapper httpClientWrapper,
            IDelayService delayService)
        {
            this.deviceConnectionInfoCache = deviceConnectionInfoCache;
            this.httpClientWrapper = httpClientWrapper;
            this.delayService = delayService;
        }

        public async Task<ClientResponse<string>> GetThumbprintAsync(
            Device nvrDevice,
            CancellationToken ct)
        {
            var uri = BuildUri(await deviceConnectionInfoCache.GetAsync(nvrDevice), "/gateway/certificate");
            if (uri == null)
            {
                Log.Warn($"An error occured while constructing the GetCertificate uri for {nvrDevice}.");
                return ClientResponse<string>.FailedResponse;
            }

            // Null covers both the 30-second timeout and caller cancellation, so both are logged
            // as a timeout.
            var deserializedJson = await TryGetCertificateAsync(nvrDevice, uri, ct);
            if (deserializedJson == null)
            {
                Log.Warn($"The get certificate request timed out when contacting the gateway on: {nvrDevice}.");
                return ClientResponse<string>.FailedResponse;
            }

            GetGatewayCertificateResponse response;
            try
            {
                response = JsonConvert.DeserializeObject<GetGatewayCertificateResponse>(deserializedJson);
            }
            catch (JsonException exception)
            {
                Log.Warn($"An error occured while deserializing the gateway response from {nvrDevice}. {exception}.");
                return ClientResponse<string>.FailedResponse;
            }

            // Encoding.ASCII turns any non-ASCII character in the certificate text into '?'.
            return new ClientResponse<string>(CertificateHelper.ExtractThumbprint(Encoding.ASCII.GetBytes(response.Certificate)));
        }

        private static Uri BuildUri(ConnectionInfo nvrConnectionInfo, string endPoint, string serial = "")
        {
            // The Uri constructor throws on a malformed base, so a null result can only come from
            // TryCreate below.
            var baseUri = new Uri(FormattableString.Invariant($"{nvrConnectionInfo.Protocol}://{nvrConnectionInfo.Address}:{nvrConnectionInfo.Port}"));
            Uri.TryCreate(baseUri, string.Format(CultureInfo.InvariantCulture, endPoint, serial), out var uri);
            return uri;
        }

        private async Task<string> TryGetCertificateAsync(Device nvrDevice, Uri uri, CancellationToken ct)
        {
            using var timeout = new CancellationTokenSource(getCertificateTimeout);
            // Either the caller's token or the internal timeout stops both the request and the
            // wait between attempts.
            using var linkedCt = CancellationTokenSource.CreateLinkedTokenSource(ct, timeout.Token);
            while (!linkedCt.IsCancellationRequested)
            {
                try
                {
                    return await httpClientWrapper.GetStringAsync(uri, nvrDevice.Credentials, linkedCt.Token);
                }
                catch (HttpRequestException httpRequestException)
                {
                    // HTTP failures are treated as transient, so the loop waits and tries again.
                    Log.Debug($"An error occured while contacting the Gateway on {nvrDevice}. {httpRequestException}.");
                }
                catch (OperationCanceledException)
                {
                    // Cancellation during a request, whether from the caller or the timeout, ends
                    // polling with null instead of throwing.
                    return null;
                }

                try
                {
                    await delayService.WaitAsync(getCertificatePollInterval, linkedCt.Token);
                }
                catch (OperationCanceledException)
                {
                    return null;
                }
            }
            return null;
        }
    }

    [JsonObject]
    internal class GetGatewayCertificateResponse
    {
        /// <summary>
        /// The property is getter-only, so Json.NET fills it through this constructor parameter.
        /// </summary>
        public GetGatewayCertificateResponse(string certificate)
        {
            Certificate = certificate;
        }

        /// <summary>
        /// A missing or null certificate makes deserialization throw a JsonException, which
        /// GetThumbprintAsync catches and reports as failure.
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        public string Certificate { get; }
    }
}
