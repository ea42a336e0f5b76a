/*
 * Sequential struct with 8-byte packing, handed by array to ProcessOutput; the buffer field
 * marshals as a COM interface pointer.
 */
using System.Runtime.InteropServices;

namespace CameraCompanion.Recordings.Investigation.Private.StreamTranscoding.Private.DirectShow
{
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    internal struct DmoOutputDataBuffer
    {
        [MarshalAs(UnmanagedType.Interface)]
        public IMediaBuffer buffer;
        public DmoOutputDataBufferFlags status;
        public long timestamp;
        public long timelength;
    }
}
