/*
 * Supplies the SSDP multicast endpoint (port 1900) and the UTF-8 encoding used when packets are
 * turned into bytes.
 */
namespace CameraCompanion.Devices.Discovery.Private.SimpleServiceDiscovery.Private
{
    using System.Net;
    using System.Text;

    static class SsdpConstants
    {
        private const int DefaultPort = 1900;
        private static readonly IPAddress SsdpMulticastAddress = IPAddress.Parse("239.255.255.250");
        internal static readonly Encoding SsdpEncoding = Encoding.UTF8;

        /// <summary>
        /// Returns a new endpoint on each call, so no caller shares an instance.
        /// </summary>
        internal static IPEndPoint SsdpMulticastEndpoint()
        {
            return new IPEndPoint(SsdpMulticastAddress, DefaultPort);
        }
    }
}
