using System;
using System.Runtime.InteropServices;

namespace CameraCompanion.Recordings.Investigation.Private.StreamTranscoding.Private.DirectShow
{
    /// <summary>
    /// IMediaBuffer over unmanaged memory, handed to the media object for one input frame or one
    /// output picture; Dispose frees the memory.
    /// </summary>
    internal class MediaBuffer : IMediaBuffer, IDisposable
    {
        private const int EInvalidArg = unchecked((int)0x80070057);
        private readonly int maxLength;
        private IntPtr buffer;
        private int length;

        public MediaBuffer(int maxLength)
        {
            this.maxLength = maxLength;
            buffer = Marshal.AllocHGlobal(Math.Max(1, maxLength));
        }

        public MediaBuffer(byte[] data)
            : this(data.Length)
        {
            Marshal.Copy(data, 0, buffer, data.Length);
            length = data.Length;
        }

        public int SetLength(int newLength)
        {
            if (newLength < 0 || newLength > maxLength)
            {
                return EInvalidArg;
            }

            length = newLength;
            return 0;
        }

        public int GetMaxLength(out int maxLengthParameter)
        {
            maxLengthParameter = maxLength;
            return 0;
        }

        public int GetBufferAndLength(out IntPtr bufferParameter, out int lengthParameter)
        {
            bufferParameter = buffer;
            lengthParameter = length;
            return 0;
        }

        public void Dispose()
        {
            if (buffer != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(buffer);
                buffer = IntPtr.Zero;
            }
        }
    }
}
