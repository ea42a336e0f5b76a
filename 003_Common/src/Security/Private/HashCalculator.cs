/*
 * Computes HMAC-SHA1 hashes of text, keyed by the shared secret read once at construction. Input
 * is ASCII-encoded and hashed under a lock, because one algorithm instance is reused for every
 * call. The result is returned as lowercase hex.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Axis.Core.DependencyInjection;

namespace Common.Security.Private
{
    [SkipDependencyTest("Tested and expecting dependencies to be given")]
    [Implements(typeof(IHashCalculator))]
    internal class HashCalculator : IHashCalculator
    {
        private const string LowercaseHexadecimalWithAtLeastTwoDigits = "x2";
        private readonly HashAlgorithm hashAlgorithm;
        private readonly object lockObject = new object();

        public HashCalculator(ISharedSecretService sharedSecretService)
        {
            var sharedSecret = sharedSecretService.GetSecret();
            hashAlgorithm = GetSecurityAlgorithm(sharedSecret);
        }

        public string ComputeHash(string data)
        {
            var bytes = Encoding.ASCII.GetBytes(data);

            byte[] hashBytes;
            // HashAlgorithm keeps internal state between calls, so concurrent calls on the shared
            // instance are serialized.
            lock (lockObject)
            {
                hashBytes = hashAlgorithm.ComputeHash(bytes);
            }

            var result = ConvertToHexadecimalString(hashBytes);
            return result;
        }

        private static string ConvertToHexadecimalString(IEnumerable<byte> hashBytes)
        {
            // Each byte becomes two lowercase hex digits, so byte 10 gives "0a" and a 20-byte
            // HMAC-SHA1 result gives a 40-character string.
            return string.Join(string.Empty, hashBytes.Select(b => b.ToString(LowercaseHexadecimalWithAtLeastTwoDigits, CultureInfo.InvariantCulture)));
        }

        private static HashAlgorithm GetSecurityAlgorithm(SharedSecret secret)
        {
            // The temporary reference is cleared once the key is set, so finally disposes the
            // instance only if setting the key threw.
            HMACSHA1 temporaryAlgorithm = null;
            HMACSHA1 algorithm;
            try
            {
                temporaryAlgorithm = new HMACSHA1();
                temporaryAlgorithm.Key = secret.GetBytes();
                algorithm = temporaryAlgorithm;
                temporaryAlgorithm = null;
            }
            finally
            {
                if (temporaryAlgorithm != null)
                {
                    temporaryAlgorithm.Dispose();
                }
            }
            return algorithm;
        }
    }
}
