/*
 * Turns a raw DNS response packet into a BonjourDevice, or returns null when the packet has no
 * name, no routable IPv4 address or none of the requested services. Parse reads the question
 * section with GetQuestions and adds up the question lengths to find where the record section
 * starts. It then reads the records with GetRecords and takes the name from the first PTR record,
 * the serial from the first TXT record, and end points from the address records, using the port
 * from the SRV record. A read past the end anywhere along that path surfaces as FormatException.
 * All helpers are static and keep no state between packets.
 */
namespace CameraCompanion.Devices.Discovery.Private.Bonjour.Private
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Text;
    using Axis.Core.Logging;
    using global::Common.Net;

    internal class BonjourParser : IBonjourParser
    {
        /// <summary>
        /// Key prefix looked for in the TXT record text; GetSerialNumber removes it and keeps the
        /// rest as the serial.
        /// </summary>
        private const string MacAddress = "macaddress=";
        /// <summary>
        /// Size of the fixed DNS header: questions start right after it, and Parse rejects any
        /// packet that is not longer than this.
        /// </summary>
        private const int DataOffset = 12;

        // Index into question/record data
        private const int QuestionsOffset = 4;
        /// <summary>
        /// Each count is a big-endian 16-bit value read as the high byte shifted left by 8 plus the
        /// next byte; GetRecords adds these three counts together.
        /// </summary>
        private const int AnswersOffset = 6;
        private const int AuthorityOffset = 8;
        private const int AdditionalssOffset = 10;
        private const string Space = " ";

        /// <summary>
        /// Returns null rather than throwing when the packet parses but lacks a PTR name, a
        /// non-link-local IPv4 end point or a matching service; infos are tried in order and the
        /// first match sets the device type.
        /// </summary>
        public BonjourDevice Parse(byte[] data, IEnumerable<IBonjourSearchInfo> infos)
        {
            // Null or header-only input is rejected before any index is read.
            if (data == null ||
                data.Length <= BonjourParser.DataOffset)
            {
                throw new FormatException("Data does not contain enough information to be parsed.");
            }

            try
            {
                var questions = BonjourParser.GetQuestions(data);
                // Each Question.Length counts its bytes from the name through the class, so
                // questions of 20 and 18 bytes put the first record at 12 + 38 = 50.
                var questionOffset = BonjourParser.DataOffset +
                                     questions.Sum(question => question.Length);

                var records = BonjourParser.GetRecords(data, questionOffset);

                var name = BonjourParser.GetBonjourName(records);
                var serialNumber = BonjourParser.GetSerialNumber(records);
                var endPoints = BonjourParser.GetAddresses(records);

                // The first IPv4 end point outside the link-local range becomes the primary
                // address; the link-local IPv4 and IPv6 end points are kept separately and may be
                // null.
                var ipV4 = endPoints?.FirstOrDefault(a =>
                    a.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork &&
                    !LinkLocalIdentifier.IsAddressLinkLocal(a.Address.ToString()));

                var ipV4LinkLocal = endPoints?.FirstOrDefault(a =>
                    a.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork &&
                    LinkLocalIdentifier.IsAddressLinkLocal(a.Address.ToString()));

                var ipV6LinkLocal = endPoints?.FirstOrDefault(a => a.Address.IsIPv6LinkLocal);

                if (string.IsNullOrWhiteSpace(name) || ipV4 == null)
                {
                    Log.Debug("Name or address is not present in Bonjour packet data.");
                    return null;
                }

                Log.Trace($"Parsing in progress for: {ipV4}");

                // With no usable TXT serial, the key falls back to the name, a space and the IPv4
                // end point text, which includes the port.
                if (string.IsNullOrWhiteSpace(serialNumber))
                {
                    serialNumber = name + BonjourParser.Space + ipV4;
                }

                foreach (var info in infos)
                {
                    if (BonjourParser.IsServiceInResponse(questions, records, info.Service))
                    {
                        return new BonjourDevice(ipV4, name, serialNumber, info.ValidDeviceType, ipV4LinkLocal, ipV6LinkLocal);
                    }
                }

                Log.Debug("Packet data did not match requested search information.");
                return null;
            }
            catch (IndexOutOfRangeException e)
            {
                throw new FormatException(FormattableString.Invariant($"Malformed packet: {data}; {e}"));
            }
        }

        /// <summary>
        /// A substring match is enough: question names are checked piece by piece after splitting
        /// on underscores, while record names are checked as one decoded string that still contains
        /// their raw length bytes.
        /// </summary>
        private static bool IsServiceInResponse(IReadOnlyList<Question> questions, IReadOnlyList<Record> records, string service)
        {
            if (questions.Any(question =>
                question.Name.Any(n => n.Contains(service))))
            {
                return true;
            }

            return records
                .Select(record => Encoding.UTF8.GetString(record.Name))
                .Any(name => name.Contains(service));
        }

        /// <summary>
        /// Walks the question section from the end of the header; each name runs to its zero byte,
        /// the bytes before that are decoded and split on underscores, and two type bytes and two
        /// class bytes follow.
        /// </summary>
        private static IReadOnlyList<Question> GetQuestions(byte[] packet)
        {
            var offset = BonjourParser.DataOffset;

            // Big-endian count read from header bytes 4 and 5; for example, bytes 0 and 1 give one
            // question.
            var numberOfQuestions = (packet[QuestionsOffset] << 8) + packet[QuestionsOffset + 1];

            var questions = new List<Question>();

            for (var i = 0; i < numberOfQuestions; i++)
            {
                var start = offset;
                while (offset < packet.Length && packet[offset] != 0)
                {
                    offset++;
                }

                var data = packet
                    .Skip(start)
                    .Take(offset - start)
                    .ToArray();

                var segments = Encoding.UTF8.GetString(data, 0, data.Length).Split('_').ToList();

                if (packet[offset + 1] == 0)
                {
                    offset++;
                }

                var type = new[] { packet[offset], packet[offset + 1] };
                offset += 2;
                var className = new[] { packet[offset], packet[offset + 1] };
                offset += 2;

                var question = new Question(segments, type, className, offset - start);
                questions.Add(question);
            }

            return questions;
        }

        /// <summary>
        /// Uses the first PTR record; when its first data byte is a label length shorter than the
        /// data, only that label is decoded, so [3,'c','a','m',...] gives "cam", and otherwise the
        /// whole data is decoded. Empty data throws and becomes FormatException in Parse.
        /// </summary>
        private static string GetBonjourName(IEnumerable<Record> records)
        {
            var domainNameRecord = records.FirstOrDefault(a => BonjourParser.Compare(a.Type, PacketData.PtrType));

            if (domainNameRecord == null)
            {
                return string.Empty;
            }

            if (domainNameRecord.Data[0] < domainNameRecord.Data.Length)
            {
                return Encoding.UTF8.GetString(domainNameRecord.Data
                    .Skip(1)
                    .Take(domainNameRecord.Data[0])
                    .ToArray());
            }

            return Encoding.UTF8.GetString(domainNameRecord.Data);
        }

        /// <summary>
        /// Takes the first TXT record, drops its leading length byte and decodes every remaining
        /// byte, so any later strings stay in the text. Only the key itself is removed and the rest
        /// is upper-cased, so "macaddress=ab12" gives "AB12"; no TXT record or no key gives an
        /// empty string, which triggers the fallback in Parse.
        /// </summary>
        private static string GetSerialNumber(IEnumerable<Record> records)
        {
            var deviceName = records.FirstOrDefault(a => BonjourParser.Compare(a.Type, PacketData.TextType));

            if (deviceName == null)
            {
                return string.Empty;
            }

            var serial = Encoding.UTF8.GetString(deviceName.Data.Skip(1).ToArray());

            return serial.Contains(BonjourParser.MacAddress) ? serial.Replace(BonjourParser.MacAddress, string.Empty).ToUpperInvariant() : string.Empty;
        }

        /// <summary>
        /// Every IPv4 and IPv6 address record becomes an end point, and all of them share one port:
        /// data bytes 4 and 5 of the SRV record, after the priority and weight, read big-endian, or
        /// 80 when there is no SRV record.
        /// </summary>
        private static IReadOnlyList<IPEndPoint> GetAddresses(IReadOnlyList<Record> records)
        {
            var port = 80;
            Record serviceRecord = records.FirstOrDefault(a => BonjourParser.Compare(a.Type, PacketData.SrvType));
            if (serviceRecord == null)
            {
                Log.Debug("No port found in bonjour packet");
            }
            else
            {
                port = ByteConverter.GetShort(new[] { serviceRecord.Data[4], serviceRecord.Data[5] });
                if (port < 0 || port > ushort.MaxValue)
                {
                    throw new FormatException(FormattableString.Invariant($"Port {0} outside valid range: {port}"));
                }
            }
            return records
                .Where(a => BonjourParser.Compare(a.Type, PacketData.Ipv4AType) || BonjourParser.Compare(a.Type, PacketData.Ipv6AType))
                .Select(record => new IPEndPoint(new System.Net.IPAddress(record.Data), port))
                .ToList();
        }

        /// <summary>
        /// Reads the answer, authority and additional records as one run, so counts 2, 0 and 3 give
        /// five records. Each record is a name up to its zero byte, then type, class, a 4-byte TTL,
        /// a 2-byte data length and that many data bytes.
        /// </summary>
        private static IReadOnlyList<Record> GetRecords(byte[] packet, int offset)
        {
            var records = (packet[AnswersOffset] << 8) +
                          packet[AnswersOffset + 1] +
                          (packet[AuthorityOffset] << 8) +
                          packet[AuthorityOffset + 1] +
                          (packet[AdditionalssOffset] << 8) +
                          packet[AdditionalssOffset + 1];

            var entries = new List<Record>();
            for (var i = 0; i < records; i++)
            {
                var start = offset;
                // This scan has no bounds check, so a name without a zero byte runs off the end
                // and throws IndexOutOfRangeException, which Parse turns into FormatException.
                while (packet[offset] != 0)
                {
                    offset++;
                }

                var name = packet
                    .Skip(start)
                    .Take(offset - start)
                    .ToArray();

                if (packet[offset + 1] == 0)
                {
                    offset++;
                }

                var type = new[] { packet[offset], packet[offset + 1] };
                offset += 2;
                var className = new[] { packet[offset], packet[offset + 1] };
                offset += 2;
                var timeToLive = ByteConverter.GetInt(new[] { packet[offset], packet[offset + 1], packet[offset + 2], packet[offset + 3] });
                offset += 4;
                // The length is read as unsigned, and Take stops at the packet end, so a short
                // packet yields shorter data here instead of an exception.
                var length = ByteConverter.GetShort(new[] { packet[offset], packet[offset + 1] });
                offset += 2;

                var data = packet.Skip(offset).Take(length).ToArray();

                offset += length;

                // offset - start is the full size of this record in bytes.
                var record = new Record(name, type, className, timeToLive, data, offset-start);
                entries.Add(record);
            }

            return entries;
        }

        /// <summary>
        /// Byte-wise equality; returns false when either array is null or the lengths differ.
        /// </summary>
        private static bool Compare(byte[] first, byte[] second)
        {
            return first != null &&
                   second != null &&
                   first.Length == second.Length &&
                   !first.Where((t, i) => t != second[i]).Any();
        }
    }
}
