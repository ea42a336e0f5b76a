/*
 * Bit-flag enums passed to and returned from the IMediaObject interop methods. Because each
 * carries [Flags], values combine with bitwise OR; for example SyncPoint | Time gives 0x3.
 */
using System;

namespace CameraCompanion.Recordings.Investigation.Private.StreamTranscoding.Private.DirectShow
{
    [Flags]
    internal enum DmoInputDataBufferFlags
    {
        None = 0,
        SyncPoint = 0x1,
        Time = 0x2,
        TimeLength = 0x4
    }

    [Flags]
    internal enum DmoInputStatusFlags
    {
        None = 0,
        AcceptData = 0x1
    }

    [Flags]
    internal enum DmoInputStreamInfoFlags
    {
        None = 0,
        WholeSamples = 0x1,
        SingleSamplePerBuffer = 0x2,
        FixedSampleSize = 0x4,
        HoldsBuffers = 0x8
    }

    [Flags]
    internal enum DmoOutputDataBufferFlags
    {
        None = 0,
        SyncPoint = 0x1,
        Time = 0x2,
        TimeLength = 0x4,
        /// <summary>
        /// InComplete sits at 0x1000000, far above the low bits, so it can be tested apart from
        /// SyncPoint, Time and TimeLength in the status field.
        /// </summary>
        InComplete = 0x1000000
    }

    [Flags]
    internal enum DmoOutputStreamInfoFlags
    {
        None = 0,
        WholeSamples = 0x1,
        SingleSamplePerBuffer = 0x2,
        FixedSampleSize = 0x4,
        Discardable = 0x8,
        Optional = 0x10
    }

    [Flags]
    internal enum DmoProcessOutputFlags
    {
        None = 0,
        DiscardWhenNoBuffer = 0x1
    }

    [Flags]
    internal enum DmoSetTypeFlags
    {
        None = 0,
        TestOnly = 0x1,
        Clear = 0x2
    }
}
