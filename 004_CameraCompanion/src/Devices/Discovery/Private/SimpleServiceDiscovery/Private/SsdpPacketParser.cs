/*
 * Turns a received UDP datagram into an SsdpPacket. The bytes are decoded with the SSDP encoding
 * and split into lines. The first line must be one of the accepted start lines and each following
 * line must be a "name: value" header. The packet must also carry every required header. Any
 * failed step gives null instead of an exception; only a null datagram is rejected by a contract
 * check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Axis.Core.Contracts;

namespace CameraCompanion.Devices.Discovery.Private.SimpleServiceDiscovery.Private
{
    internal class SsdpPacketParser : ISsdpPacketParser
    {
        private const string OKSearchResponse = "HTTP/1.1 200 OK";
        private const string NotifyMessage = "NOTIFY * HTTP/1.1";
        /// <summary>
        /// The lazy first group stops at the first colon, so "KEY: a:b" gives key "KEY" and value
        /// "a:b" after trimming.
        /// </summary>
        private static readonly Regex HeaderValueRegex = new Regex("(.*?):(.*)", RegexOptions.Compiled);
        /// <summary>
        /// Splitting on both characters with empty entries removed handles CRLF and bare LF and
        /// drops the blank line after the headers.
        /// </summary>
        private static readonly char[] LineEndings = {'\r', '\n'};

        public SsdpPacket ParseSearchResponsePacket(byte[] udpPacket)
        {
            Parameter.RequiresNotNull(udpPacket);

            return ParsePacket(
                SsdpConstants.SsdpEncoding.GetString(udpPacket),
                new[] {OKSearchResponse,NotifyMessage},
                SsdpHeaders.RequiredResponsePacketHeader);
        }

        private static SsdpPacket ParsePacket(string rawPacket, IEnumerable<string> acceptedPacketStartLines, IEnumerable<string> requiredHeaders)
        {
            var packet = ParsePacket(rawPacket, acceptedPacketStartLines);

            return packet != null && packet.HasAllHeaders(requiredHeaders) ? packet : null;
        }

        private static SsdpPacket ParsePacket(string rawPacket, IEnumerable<string> acceptedStartLines)
        {
            string[] lines = rawPacket.Split(LineEndings, StringSplitOptions.RemoveEmptyEntries);

            // A start line with no header lines is rejected, and the start line is compared
            // ignoring case.
            if (lines.Length < 2 || !acceptedStartLines.Any(s => string.Compare(s, lines[0], StringComparison.OrdinalIgnoreCase) == 0))
                return null;

            var ssdpPacket = new SsdpPacket(lines[0]);
            for (int i = 1; i < lines.Length; i++)
            {
                Match match = HeaderValueRegex.Match(lines[i]);
                // A single line without a colon rejects the whole packet.
                if (!match.Success)
                    return null;

                string key = match.Groups[1].Value.Trim();
                string value = match.Groups[2].Value.Trim();
                ssdpPacket[key] = value;
            }

            return ssdpPacket;
        }
   }
}
