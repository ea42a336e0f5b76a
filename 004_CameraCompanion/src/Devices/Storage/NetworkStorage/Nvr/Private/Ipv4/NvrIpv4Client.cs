/*
 * Reads a device's IPv4 configuration from its NVR web interface. The request builder makes the
 * URI, the NVR web client fetches it with the device's credentials, and the parser turns the
 * response into a configuration. An NvrException from any step is logged as a warning and the
 * method returns null, so callers must handle null; other exceptions propagate.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Exceptions;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private.Ipv4
{
    internal class NvrIpv4Client : INvrIpv4Client
    {
        private readonly INvrWebClient nvrWebClient;
        private readonly INvrIpv4RequestBuilder nvrIpv4RequestBuilder;

        public NvrIpv4Client(
            INvrWebClient nvrWebClient,
            INvrIpv4RequestBuilder nvrIpv4RequestBuilder)
        {
            this.nvrWebClient = nvrWebClient;
            this.nvrIpv4RequestBuilder = nvrIpv4RequestBuilder;
        }

        public async Task<NvrIpv4Configuration> TryGetIpv4ConfigurationAsync(Device device, CancellationToken ct)
        {
            // A null device fails here, before any request is built.
            Parameter.RequiresNotNull(device, nameof(device));

            try
            {
                Uri requestUri = await this.nvrIpv4RequestBuilder.CreateGetIpv4ConfigurationRequestAsync(device);
                // Besides the caller's token, the request is bounded by a five-second timeout.
                string response = await this.nvrWebClient.GetNvrStringAsync(requestUri, device.Credentials, ct, TimeSpan.FromSeconds(5));
                return NvrIpv4ConfigurationParser.ParseResponse(response);
            }
            catch (NvrException exception)
            {
                Log.Warn($"Failed to get IPv4 configuration from device {device}, {exception}.");
            }

            return null;
        }
    }
}
