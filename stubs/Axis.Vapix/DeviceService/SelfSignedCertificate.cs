// Stand-in for the maker's Axis.Vapix device-service (certificate) API: makes the DER bytes of a
// self-signed X.509 v3 certificate (RSA 2048, SHA-256) for a simulated device, and its RSA key for the
// device's TLS server; the remote-access stand-in (Axis.Web) makes the program's client certificate with it.
// Written out by hand because Mono has no CertificateRequest.
namespace Axis.Vapix.DeviceService
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Numerics;
    using System.Security.Cryptography;
    using System.Text;

    internal static class SelfSignedCertificate
    {
        private static readonly byte[] Sha256WithRsa = Oid(0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x01, 0x0B);
        private static readonly byte[] RsaEncryption = Oid(0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x01, 0x01);
        private static readonly byte[] CommonName = Oid(0x55, 0x04, 0x03);

        public static byte[] Create(string commonName, DateTime validFrom, DateTime validTo) => Create(commonName, validFrom, validTo, out _);

        public static byte[] Create(string commonName, DateTime validFrom, DateTime validTo, out RSAParameters privateKey)
        {
            using (var rsa = new RSACryptoServiceProvider(2048))
            {
                privateKey = rsa.ExportParameters(true);
                if (new[] { privateKey.D, privateKey.DP, privateKey.DQ, privateKey.InverseQ }.Any(part => part[0] == 0 && part[1] < 0x80))
                {
                    // Mono hands its TLS server (BoringSSL) each private part at full length, and it refuses a part led by a zero
                    // byte that DER does not allow: such a key (about one in a hundred) is made again.
                    return Create(commonName, validFrom, validTo, out privateKey);
                }

                var key = rsa.ExportParameters(false);
                var algorithm = Tlv(0x30, Sha256WithRsa, Tlv(0x05));
                var name = Tlv(0x30, Tlv(0x31, Tlv(0x30, CommonName, Tlv(0x0C, Encoding.UTF8.GetBytes(commonName)))));
                var publicKey = Tlv(0x30, Tlv(0x30, RsaEncryption, Tlv(0x05)),
                    BitString(Tlv(0x30, Integer(key.Modulus), Integer(key.Exponent))));
                var serial = new byte[16];
                using (var random = RandomNumberGenerator.Create())
                {
                    random.GetBytes(serial);
                }

                serial[0] &= 0x7F;
                var tbs = Tlv(0x30,
                    Tlv(0xA0, Integer(new byte[] { 2 })),
                    Integer(serial),
                    algorithm,
                    name,
                    Tlv(0x30, Time(validFrom), Time(validTo)),
                    name,
                    publicKey);
                var signature = rsa.SignData(tbs, "SHA256");
                return Tlv(0x30, tbs, algorithm, BitString(signature));
            }
        }

        private static byte[] Time(DateTime time)
        {
            var utc = time.ToUniversalTime();
            return utc.Year < 2050
                ? Tlv(0x17, Encoding.ASCII.GetBytes(utc.ToString("yyMMddHHmmss", CultureInfo.InvariantCulture) + "Z"))
                : Tlv(0x18, Encoding.ASCII.GetBytes(utc.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture) + "Z"));
        }

        private static byte[] Integer(byte[] bigEndianUnsigned)
        {
            var value = bigEndianUnsigned.SkipWhile(b => b == 0).ToArray();
            if (value.Length == 0 || value[0] >= 0x80)
            {
                value = new byte[] { 0 }.Concat(value).ToArray();
            }

            return Tlv(0x02, value);
        }

        private static byte[] BitString(byte[] content) => Tlv(0x03, new byte[] { 0 }.Concat(content).ToArray());

        private static byte[] Oid(params byte[] encoded) => Tlv(0x06, encoded);

        private static byte[] Tlv(byte tag, params byte[][] contents)
        {
            var content = contents.SelectMany(c => c).ToArray();
            var output = new MemoryStream();
            output.WriteByte(tag);
            if (content.Length < 0x80)
            {
                output.WriteByte((byte)content.Length);
            }
            else
            {
                var length = new BigInteger(content.Length).ToByteArray().Reverse().SkipWhile(b => b == 0).ToArray();
                output.WriteByte((byte)(0x80 | length.Length));
                output.Write(length, 0, length.Length);
            }

            output.Write(content, 0, content.Length);
            return output.ToArray();
        }
    }
}
