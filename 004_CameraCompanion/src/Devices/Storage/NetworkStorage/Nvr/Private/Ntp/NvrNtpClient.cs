/*
 * Sets and reads a recorder's NTP server over HTTP. Each call first validates its arguments. It
 * then asks the request builder for a URI, fetches the response text with the device's own
 * credentials, and hands that text to the static parser. The parser either throws or returns the
 * result.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Contracts.Private;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private.Ntp
{
    internal class NvrNtpClient : INvrNtpClient
    {
        /// <summary>
        /// Both collaborators are held for the client's lifetime. Every request goes through the
        /// same URI builder and web client.
        /// </summary>
        public NvrNtpClient(INvrWebClient nvrWebClient, INvrNtpRequestBuilder ntpRequestBuilder)
        {
            this.nvrWebClient = nvrWebClient;
            this.ntpRequestBuilder = ntpRequestBuilder;
        }

        /// <summary>
        /// Validation runs before any request, so a null device or a blank address fails without
        /// network traffic. The method returns nothing: success means the parser found the success
        /// marker, and a missing marker surfaces as the parser's exception.
        /// </summary>
        public async Task SetNtpServerAsync(Device device, string ntpAddress, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            Parameter.RequiresNotNullOrWhiteSpace(ntpAddress, nameof(ntpAddress));

            var requestUri = await ntpRequestBuilder.CreateSetNtpConfigurationRequestAsync(device, ntpAddress);
            var nvrResponse = await nvrWebClient.GetNvrStringAsync(requestUri, device.Credentials, ct);
            
            NvrNtpParser.ParseSetNtpServerResponse(nvrResponse);
        }

        /// <summary>
        /// The result is an empty string, not null, when the recorder reports that NTP is not in
        /// use.
        /// </summary>
        public async Task<string> GetNtpServerAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));

            var requestUri = await ntpRequestBuilder.CreateGetNtpConfigurationRequestAsync(device);
            var nvrResponse = await nvrWebClient.GetNvrStringAsync(requestUri, device.Credentials, ct);

            return NvrNtpParser.ParseGetNtpServerConfiguration(nvrResponse);
        }

        private readonly INvrWebClient nvrWebClient;
        private readonly INvrNtpRequestBuilder ntpRequestBuilder;
    }
}
