/*
 * Turns a LOCATION value from an SSDP response into a discovered device. It downloads the
 * description document through the basic-authentication web client and passes the text and its URI
 * to the XML parser.
 */
namespace CameraCompanion.Devices.Discovery.Private.SimpleServiceDiscovery.Private
{
    using System;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Core.Contracts;
    using global::Common.Net;

    internal class SsdpDeviceFactory : ISsdpDeviceFactory
    {
        private readonly IBasicAuthenticationWebTaskClient webTaskClient;
        private readonly IDeviceXmlParser deviceParser;

        public SsdpDeviceFactory(IBasicAuthenticationWebTaskClient webTaskClient, IDeviceXmlParser deviceParser)
        {
            this.deviceParser = deviceParser;
            this.webTaskClient = webTaskClient;
        }

        public async Task<DiscoveredSsdpDevice> GetSsdpDeviceAsync(string location, CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(location);
            try
            {
                // A malformed location throws UriFormatException here, which is not caught in this
                // method.
                Uri locationUri = new Uri(location);
                string description = await webTaskClient.GetStringAsync(locationUri, ct);
                return this.deviceParser.GetDevice(description, locationUri);
            }
            catch (WebException e)
            {
                // Only download failures raised as WebException are wrapped. Parser and other
                // errors pass through unchanged.
                throw new SsdpException("Failed to download description document", e);
            }
        }
    }
}
