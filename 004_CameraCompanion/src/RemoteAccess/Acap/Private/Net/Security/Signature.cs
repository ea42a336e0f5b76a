/*
 * Holds a hash as a byte sequence, set once by the constructor and read-only outside.
 */
using System.Collections.Generic;

namespace CameraCompanion.RemoteAccess.Acap.Private.Net.Security
{
    internal class Signature
    {
        public Signature(IEnumerable<byte> hash)
        {
            Hash = hash;
        }

        public IEnumerable<byte> Hash { get; private set; }
    }
}
