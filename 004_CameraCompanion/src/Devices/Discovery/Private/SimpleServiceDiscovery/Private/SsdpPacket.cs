namespace CameraCompanion.Devices.Discovery.Private.SimpleServiceDiscovery.Private
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Net;
    using Axis.Core.Contracts;

    /// <summary>
    /// What is this?
    /// It is the SSDP packet, a modified http packet we send/receive from network. The client
    /// can configure an udp port for receiving data at its discretion.
    /// The packets are then handled by a "ISsdpService". 
    /// All packets are in the format of 
    /// 
    /// first line
    /// headersName1: headerValue1
    /// headerName2: headerValue2
    /// 
    /// Where headers can vary depending on the type of packet (Search, notification). It's UDP based so no real
    /// handshake is performed.
    /// </summary>
    class SsdpPacket
    {
        private const string HttpEndOfLine = "\r\n";
        private const string HeaderNameAndValueSeparator = ": ";
        private const string RequestMethodMSearch = "M-SEARCH * HTTP/1.1";

        /// <summary>
        /// Keys are stored upper-cased by the indexer, so header lookups are case-insensitive.
        /// </summary>
        private readonly Dictionary<string, string> ssdpHeaders = new Dictionary<string, string>();

        internal SsdpPacket(string packetStartLine)
        {
            Parameter.RequiresNotNull(packetStartLine, nameof(packetStartLine));
            this.PacketStartLine = packetStartLine;
        }

        internal IPEndPoint DestinationIPEndPoint { get; private set; }

        private string PacketStartLine { get; }

        internal string this[string headerName]
        {
            get => ssdpHeaders[headerName.ToUpperInvariant()];
            set => ssdpHeaders[headerName.ToUpperInvariant()] = value;
        }

        internal bool TryGetValue(string headerName, out string value)
        {
            return ssdpHeaders.TryGetValue(headerName.ToUpperInvariant(), out value);
        }

        internal bool HasAllHeaders(IEnumerable<string> headers)
        {
            // Expects upper-case names, because keys are upper-cased on insert but this check does
            // not normalise its input.
            return headers.All(ssdpHeaders.ContainsKey);
        }

        internal byte[] ConvertToBytePacket()
        {
            var packetBuffer = new System.Text.StringBuilder(PacketStartLine + HttpEndOfLine);
            // Headers are written in dictionary enumeration order; HTTP-style headers do not
            // depend on order.
            foreach (string headerName in ssdpHeaders.Keys)
            {
                string value = ssdpHeaders[headerName];
                packetBuffer.Append(headerName + HeaderNameAndValueSeparator + value + HttpEndOfLine);
            }

            // Two end of lines are required
            packetBuffer.Append(HttpEndOfLine);
            return SsdpConstants.SsdpEncoding.GetBytes(packetBuffer.ToString());
        }

        internal static SsdpPacket CreateSearchPacket(TimeSpan maxTime, string searchTarget)
        {
            Parameter.Requires(maxTime >= TimeSpan.Zero, $"{nameof(maxTime)} cannot be less than zero.");
            SsdpPacket packet = new SsdpPacket(RequestMethodMSearch);
            packet.DestinationIPEndPoint = SsdpConstants.SsdpMulticastEndpoint();
            packet[SsdpHeaders.Host] = packet.DestinationIPEndPoint.ToString();
            packet[SsdpHeaders.SearchTarget] = searchTarget;
            packet[SsdpHeaders.MandatoryExtension] = SsdpHeaders.SsdpDiscoverExtension;
            // Invariant culture keeps a decimal point in the value; 6 seconds gives "6".
            packet[SsdpHeaders.MaxResponseTime] = maxTime.TotalSeconds.ToString(CultureInfo.InvariantCulture);
            return packet;
        }
    }
}
