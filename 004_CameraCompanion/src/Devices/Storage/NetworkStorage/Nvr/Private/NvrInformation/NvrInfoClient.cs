/*
 * Fetches identity data from a recorder: firmware version, serial number and hardware ID. Each
 * method builds a URI through the info request builder, downloads the response text with the
 * supplied credentials, and passes it to the static info parser. The methods differ in how they
 * locate the recorder. One version lookup and the hardware-ID lookup take a Device and use its
 * credentials. The other version lookup takes a raw address and port, and the serial lookup takes
 * a ConnectionInfo. Both of these take credentials explicitly, so they can be used before a Device
 * has been created.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Contracts.Private;
using Axis.Web.Firmware;
using CameraCompanion.Devices.DeviceConnection;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private.NvrInformation
{
    internal class NvrInfoClient : INvrInfoClient
    {
        private readonly INvrWebClient nvrWebClient;
        private readonly INvrInfoRequestBuilder nvrInfoRequestBuilder;

        public NvrInfoClient(INvrWebClient nvrWebClient, INvrInfoRequestBuilder nvrInfoRequestBuilder)
        {
            this.nvrWebClient = nvrWebClient;
            this.nvrInfoRequestBuilder = nvrInfoRequestBuilder;
        }

        public async Task<FirmwareVersion> GetFirmwareVersionAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));

            var requestUri = await nvrInfoRequestBuilder.CreateGetVersionRequestAsync(device);
            var nvrResponse = await nvrWebClient.GetNvrStringAsync(requestUri, device.Credentials, ct);

            return NvrInfoParser.ParseGetVersionResponse(nvrResponse);
        }

        /// <summary>
        /// Only the address and port are validated here. A port of 0 or below fails the
        /// requirement, while the credentials pass through unchecked.
        /// </summary>
        public async Task<FirmwareVersion> GetFirmwareVersionAsync(string address, int port, NetworkCredential credentials, CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(address, nameof(address));
            Parameter.Requires(port > 0);
            var requestUri = await this.nvrInfoRequestBuilder.CreateGetVersionRequestAsync(address, port);
            var nvrResponse = await nvrWebClient.GetNvrStringAsync(requestUri, credentials, ct);

            return NvrInfoParser.ParseGetVersionResponse(nvrResponse);
        }

        /// <summary>
        /// This method checks the connection info only. The serial comes back exactly as the parser
        /// reads it from the response.
        /// </summary>
        public async Task<string> GetSerialAsync(ConnectionInfo connectionInfo, NetworkCredential credentials, CancellationToken ct)
        {
            Parameter.RequiresNotNull(connectionInfo, nameof(connectionInfo));

            var requestUri = await nvrInfoRequestBuilder.CreateGetSerialNumberRequestAsync(connectionInfo);
            var nvrResponse = await nvrWebClient.GetNvrStringAsync(requestUri, credentials, ct);

            return NvrInfoParser.ParseGetSerialResponse(nvrResponse);
        }

        public async Task<string> GetHardwareIdAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));

            // The builder method's name is used exactly as it is declared on the interface.
            var requestUri = await nvrInfoRequestBuilder.CreateGetHardewareIdRequestAsync(device);
            var nvrResponse = await nvrWebClient.GetNvrStringAsync(requestUri, device.Credentials, ct);

            return NvrInfoParser.ParseGetHardwareIdResponse(nvrResponse);
        }
    }
}
