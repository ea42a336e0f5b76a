/*
 * Builds the HTTP headers sent to a device. Each call returns a new read-only map that holds the
 * configured User-Agent. When the address is a tunnel address that carries a serial, the map also
 * holds that serial as x-device-id.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Axis.Vapix.Common.Net;
using Axis.Web.Net;

namespace CameraCompanion.Common.Net.Private
{
    internal class VapixHeaderProvider : IHeaderProvider
    {
        private const string UserAgent = "User-Agent";
        private const string DeviceIdIdentifier = "x-device-id";

        private readonly IWebUserAgentConfiguration webUserAgentConfiguration;
        private readonly ITunnelAddressHandler tunnelAddressHandler;

        public VapixHeaderProvider(
            IWebUserAgentConfiguration webUserAgentConfiguration,
            ITunnelAddressHandler tunnelAddressHandler)
        {
            this.webUserAgentConfiguration = webUserAgentConfiguration;
            this.tunnelAddressHandler = tunnelAddressHandler;
        }

        public IReadOnlyDictionary<string, string> GetHeaders(string deviceAddress)
        {
            var headers = new Dictionary<string, string>()
            {
                [UserAgent] = webUserAgentConfiguration.GetUserAgent()
            };

            // The address must not be null or blank, because TryGetDeviceSerial rejects such
            // input; "tunnel:host:ABC" adds x-device-id ABC, while a plain host adds nothing.
            if (tunnelAddressHandler.TryGetDeviceSerial(deviceAddress, out var serial))
            {
                headers.Add(DeviceIdIdentifier, serial);
            }

            return new ReadOnlyDictionary<string, string>(headers);
        }
    }
}
