namespace System.Linq
{
    /// <summary>
    /// Extensions to cast between Big Endian and Little Endian type
    /// </summary>
    public static class EndianExtensions
    {
        /// <summary>
        /// Converts an int value to a network (big endian) byte array.
        /// </summary>
        public static byte[] ToNetworkBytes(this int value)
        {
            // BitConverter uses the machine byte order, so the bytes are reversed on little-endian
            // machines. For example, 1 becomes 00 00 00 01.
            if (BitConverter.IsLittleEndian)
            {
                byte[] bytes = BitConverter.GetBytes(value);
                Array.Reverse(bytes);
                return bytes;
            }
            else
            {
                return BitConverter.GetBytes(value);
            }
        }

        /// <summary>
        /// Converts a network (big endian) byte array to an int value in the byte order of this system.
        /// </summary>
        public static int ToInt32FromNetworkBytes(this byte[] value)
        {
            if (BitConverter.IsLittleEndian)
            {
                // The whole array is reversed and its first four bytes are read. A network array
                // longer than four bytes is therefore read from its tail, and fewer than four
                // bytes throws.
                return BitConverter.ToInt32(value.Reverse().ToArray(), 0);
            }
            else
            {
                return BitConverter.ToInt32(value, 0);
            }
        }
    }
}
