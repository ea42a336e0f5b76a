/*
 * Reads a DNS message as a big-endian cursor over a byte array. Every read goes through ReadByte,
 * which returns 0 past the end instead of throwing, so truncated input gives zeros and short names
 * rather than exceptions. ReadDomainName follows compression pointers with a second reader, which
 * leaves this reader's position just after the pointer.
 */
using System.Linq;
using System.Text;

namespace CameraCompanion.Sites.InternetSites.Private.Srv.Private
{
    internal class DataReader
    {
        readonly byte[] data = null;
        /// <summary>
        /// Index of the next byte. All reads share it, so callers must read fields in wire order.
        /// </summary>
        int position = 0;

        public DataReader(byte[] data)
        {
            this.data = data;
            position = 0;
        }

        public DataReader(byte[] data, int position)
        {
            this.data = data;
            this.position = position;
        }

        public ushort ReadUInt16()
        {
            // C# evaluates the left operand first, so the first byte is the high byte: 0x01 0xBB
            // gives 443.
            return (ushort)(ReadByte() << 8 | ReadByte());
        }

        public uint ReadUInt32()
        {
            // Two 16-bit halves, high half first: 0x00 0x00 0x0E 0x10 gives 3600.
            return (uint)ReadUInt16() << 16 | ReadUInt16();
        }

        public byte[] ReadBytes(int length)
        {
            byte[] bytes = new byte[length];
            for (int i = 0; i < length; i++)
            {
                bytes[i] = ReadByte();
            }
            return bytes;
        }

        /// <summary>
        /// Labels are length-prefixed, and each is appended with a trailing dot, so 4 "host" 3
        /// "com" 0 gives "host.com.". A length byte with both top bits set (192 or more) is a
        /// pointer instead. Its low 6 bits and the next byte form a 14-bit offset, where reading
        /// continues.
        /// </summary>
        public string ReadDomainName()
        {
            StringBuilder name = new StringBuilder();
            DataReader reader = this;
            int start = position;
            int dataLength = 0;
            while ((dataLength = reader.ReadByte()) != 0)
            {
                if ((dataLength & 192) == 192)
                {
                    // A compression pointer must refer to a name stored earlier in the message
                    int offset = (dataLength & 63) << 8 | reader.ReadByte();
                    // start moves back to each offset that is followed, so every jump must go
                    // strictly backwards, which bounds the loop. A forward or self pointer ends
                    // the name with what has been read so far.
                    if (offset >= start)
                    {
                        return name.ToString();
                    }
                    reader = new DataReader(data, offset);
                    start = offset;
                    continue;
                }
                while (dataLength > 0)
                {
                    name.Append(reader.ReadChar());
                    dataLength--;
                }
                name.Append('.');
            }
            // A name with no labels is the root, shown as ".".
            if (name.Length == 0)
            {
                return ".";
            }
            return name.ToString();
        }

        private byte ReadByte()
        {
            // Past the end this returns 0, which also ends a name loop, so reads never run off the
            // array.
            if (position >= data.Length)
            {
                return 0;
            }
            return data[position++];
        }

        private char ReadChar()
        {
            // Each byte becomes the char with the same code.
            return (char)ReadByte();
        }
    }
}
