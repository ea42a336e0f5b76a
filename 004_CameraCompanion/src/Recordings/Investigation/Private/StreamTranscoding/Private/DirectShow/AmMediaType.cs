using System;
using System.Runtime.InteropServices;

namespace CameraCompanion.Recordings.Investigation.Private.StreamTranscoding.Private.DirectShow
{
    /// <summary>
    /// The native AM_MEDIA_TYPE layout passed to the DMO type methods of IMediaObject.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal class AmMediaType
    {
        public Guid MajorType;
        public Guid SubType;
        [MarshalAs(UnmanagedType.Bool)]
        public bool FixedSizeSamples;
        [MarshalAs(UnmanagedType.Bool)]
        public bool TemporalCompression;
        public int SampleSize;
        public Guid FormatType;
        public IntPtr Unknown;
        public int FormatSize;
        public IntPtr FormatPointer;
    }
}
