/*
 * Encodes the DNS query for the SRV record of a host name, prefixed with fixed service and
 * protocol labels. It writes a 12-byte header announcing one question, then the encoded name, type
 * 33 and class 1, all in big-endian order. The id is drawn once per builder from a cryptographic
 * random generator, so every request from the same builder instance carries the same id.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.Security.Cryptography;
using Axis.Core.Contracts;
using Axis.Core.Logging;

namespace CameraCompanion.Sites.InternetSites.Private.Srv.Private
{
    internal class RequestBuilder : IRequestBuilder
    {
        private const string Service = "_axis-video";
        private const string Protocol = "._tcp.";

        /// <summary>
        /// 0x0100 sets the recursion-desired bit of the DNS header.
        /// </summary>
        private const ushort Flags = 0b00000001_00000000; // Standard SRV request
        private const ushort Qdcount = 1; // Only 1 question at a time
        private const ushort Ancount = 0; // No answers
        private const ushort Nscount = 0; // No authority records
        private const ushort Arcount = 0; // No additional records

        private const ushort QType = 33; // SRV
        private const ushort QClass = 1; // INTERNET

        // We need the dns server to send back the result to us, we use this id as reference
        private readonly ushort id = CreateId();

        public Request GetSrvRequest(string hostName)
        {
            Parameter.RequiresNotNullOrWhiteSpace(hostName);
            Log.Info("Creating SRV request for: {0}", hostName);

            return new Request(CreateHeader(), CreateQuestion(hostName));
        }

        /// <summary>
        /// Two random bytes. Their machine byte order does not matter for a random value, and
        /// GetBytes later writes it in network order.
        /// </summary>
        private static ushort CreateId()
        {
            var bytes = new byte[2];
            using (var random = RandomNumberGenerator.Create())
            {
                random.GetBytes(bytes);
            }
            return BitConverter.ToUInt16(bytes, 0);
        }

        private IEnumerable<byte> CreateHeader()
        {
            var header = new List<byte>();
            // Six 16-bit values, id first, give the 12-byte header.
            header.AddRange(GetBytes(id));
            header.AddRange(GetBytes(Flags));
            header.AddRange(GetBytes(Qdcount));
            header.AddRange(GetBytes(Ancount));
            header.AddRange(GetBytes(Nscount));
            header.AddRange(GetBytes(Arcount));

            return header.ToArray();
        }

        private static IEnumerable<byte> CreateQuestion(string hostName)
        {
            var question = new List<byte>();
            // "cam.example.com" becomes the service label, then "._tcp.", then the host. The
            // protocol constant carries dots on both sides, so no separator is needed.
            hostName = $"{Service}{Protocol}{hostName}";
            
            question.AddRange(GetBytes(hostName));
            question.AddRange(GetBytes(QType));
            question.AddRange(GetBytes(QClass));// Class

            return question.ToArray();
        }

        private static IEnumerable<byte> GetBytes(ushort value)
        {
            // HostToNetworkOrder gives big-endian bytes, so 33 becomes 0x00 0x21. The cast to
            // short keeps the bit pattern for values above 32767, such as a random id.
            return BitConverter.GetBytes(IPAddress.HostToNetworkOrder((short)value));
        }

        /// <summary>
        /// Turns a dotted name into length-prefixed labels. For example, "ab.c" becomes "ab.c." and
        /// is encoded as 2 'a' 'b' 1 'c' 0, seven bytes in all.
        /// </summary>
        private static IEnumerable<byte> GetBytes(string src)
        {
            // The trailing dot makes the last label get its own length byte and the terminator.
            if (!src.EndsWith(".", StringComparison.OrdinalIgnoreCase))
            {
                src += ".";
            }
            if (src == ".")
            {
                // The root name is a single zero byte.
                return new byte[1];
            }

            StringBuilder builder = new StringBuilder();

            int srcLength = src.Length;
            // A placeholder for the first label's length. It shifts the builder one position ahead
            // of src.
            builder.Append('\0');
            {
                int index = 0;
                int labelLength = 0;
                while (index < srcLength)
                {
                    builder.Append(src[index]);
                    if (src[index] == '.')
                    {
                        // Because of that one-position shift, index - labelLength points at the
                        // placeholder or at the previous dot. That slot is overwritten with the
                        // length of the label just ended: in "ab.", index 2 minus length 2
                        // overwrites slot 0 with 2.
                        builder[index - labelLength] = (char)(labelLength & 0xff);
                        labelLength = -1;
                    }
                    index++;
                    labelLength++;
                }
                // The final dot becomes the zero byte that ends the name.
                builder[builder.Length - 1] = '\0';
            }
            // Encoding.ASCII writes '?' for characters outside ASCII.
            var bytes = Encoding.ASCII.GetBytes(builder.ToString());

            return bytes;
        }
    }
}
