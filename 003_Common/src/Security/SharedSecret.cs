/*
 * Wraps a secret string and yields its ASCII bytes, which HashCalculator uses as its HMAC key.
 */
using System.Text;

namespace Common.Security
{
    public class SharedSecret
    {
        private readonly string secret;

        public SharedSecret(string secret)
        {
            this.secret = secret;
        }

        public byte[] GetBytes()
        {
            return Encoding.ASCII.GetBytes(secret);
        }
    }
}
