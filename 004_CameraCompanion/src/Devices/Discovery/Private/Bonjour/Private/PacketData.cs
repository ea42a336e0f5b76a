/*
 * Holds fixed query packets and the two-byte record type codes that BonjourParser compares each
 * parsed record's type against.
 */
namespace CameraCompanion.Devices.Discovery.Private.Bonjour.Private
{
    internal static class PacketData
    {
        /// <summary>
        /// The three query arrays share the layout that GetQuestions reads: a 12-byte header whose
        /// bytes 4 and 5 give one question, then length-prefixed name labels ending in a zero byte,
        /// then type bytes equal to PtrType and two class bytes. The camera query's class bytes
        /// differ from those of the other two.
        /// </summary>
        public static readonly byte[] CameraAnnounceRequestPacket =
        {
            0, 0, 0, 0, 0,
            1, 0, 0, 0, 0, 0, 0,
            11,
            95, // '_'
            97, // 'a'
            120, // 'x'
            105, // 'i'
            115, // 's'
            45, // '-'
            118, // 'v'
            105, // 'i'
            100, // 'd'
            101, // 'e'
            111, // 'o'
            4,
            95, // '_'
            116, // 't'
            99, // 'c'
            112, // 'p'
            5,
            108, // 'l'
            111, // 'o'
            99, // 'c'
            97, // 'a'
            108, // 'l'
            0,
            0, 12,
            128, 1
        };

        public static readonly byte[] NasAnnounceRequestPacket =
        {
            0, 0, 0, 0, 0,
            1, 0, 0, 0, 0, 0, 0,
            11,
            95, // '_'
            97, // 'a'
            102, // 'f'
            112, // 'p'
            111, // 'o'
            118, // 'v'
            101, // 'e'
            114, // 'r'
            116, // 't'
            99, // 'c'
            112, // 'p'
            4,
            95, // '_'
            116, // 't'
            99, // 'c'
            112, // 'p'
            5,
            108, // 'l'
            111, // 'o'
            99, // 'c'
            97, // 'a'
            108, // 'l'
            0,
            0, 12,
            0, 1
        };

        public static readonly byte[] PritaRoAnnounceRequestPacket =
        {
            0, 0, 0, 0, 0,
            1, 0, 0, 0, 0, 0, 0,
            9,
            95, // '_'
            97, // 'a'
            120, // 'x'
            105, // 'i'
            115, // 's'
            45, // '-'
            110, // 'n'
            118, // 'v'
            114, // 'r'
            4,
            95, // '_'
            116, // 't'
            99, // 'c'
            112, // 'p'
            5,
            108, // 'l'
            111, // 'o'
            99, // 'c'
            97, // 'a'
            108, // 'l'
            0,
            0, 12,
            0, 1
        };

        /// <summary>
        /// Big-endian type codes matched with Compare: the IPv4 and IPv6 address types feed
        /// GetAddresses, PtrType feeds GetBonjourName, SrvType supplies the port and TextType
        /// supplies the serial number.
        /// </summary>
        public static readonly byte[] Ipv4AType = { 0, 1 };

        public static readonly byte[] Ipv6AType = { 0, 28 };

        public static readonly byte[] PtrType = { 0, 12 };

        public static readonly byte[] SrvType = { 0, 33 };

       public static readonly byte[] TextType = { 0, 16 };
    }
}
