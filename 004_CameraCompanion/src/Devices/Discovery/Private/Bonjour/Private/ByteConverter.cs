/*
 * Converts big-endian byte arrays to numbers by reversing them in place on little-endian machines
 * before BitConverter reads them, so callers pass a throwaway array; for example, {0, 80} gives
 * 80.
 */
namespace CameraCompanion.Devices.Discovery.Private.Bonjour.Private
{
    using System;

    internal static class ByteConverter
    {
        public static ushort GetShort(byte[] data)
        {
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(data);
            }

            return BitConverter.ToUInt16(data, 0);
        }

        public static int GetInt(byte[] data)
        {
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(data);
            }

            return BitConverter.ToInt32(data, 0);
        }
    }
}
