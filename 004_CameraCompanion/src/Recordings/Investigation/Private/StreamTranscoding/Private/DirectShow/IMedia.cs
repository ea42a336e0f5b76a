/*
 * COM interop declarations for the media buffer and media object interfaces used in transcoding.
 * Every method carries PreserveSig, so it returns the native HRESULT as an int instead of
 * throwing, and callers must check that code before trusting out parameters. IMediaBuffer exposes
 * a native memory region and its length. IMediaObject takes input buffers through ProcessInput and
 * fills caller-supplied output buffers through ProcessOutput.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

namespace CameraCompanion.Recordings.Investigation.Private.StreamTranscoding.Private.DirectShow
{
    /// <summary>
    /// ComImport with an IUnknown interface type binds this to the native interface named by the
    /// Guid below, so member order must match the native vtable; reordering members breaks calls.
    /// </summary>
    [ComImport]
    [SuppressUnmanagedCodeSecurity]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("59EFF8B9-938C-4A26-82F2-95CB84CDC837")]
    internal interface IMediaBuffer
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int SetLength(int length);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetMaxLength(out int maxLengthParameter);

        /// <summary>
        /// Gives the start of the buffer's own native memory and the count of valid bytes in it.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetBufferAndLength(out IntPtr buffer, out int length);
    }

    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("D8AD0F58-5494-4102-97C5-EC798E59BCF4")]
    internal interface IMediaObject
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetStreamCount(out int inputStreams, out int outputStreams);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetInputStreamInfo(int inputStreamIndex, out DmoInputStreamInfoFlags inputStreamInfoFlags);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetOutputStreamInfo(int outputStreamIndex, out DmoOutputStreamInfoFlags outputStreamInfoFlags);

        /// <summary>
        /// The [Out] class parameter lets native code fill a caller-created AmMediaType in place.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetInputType(int inputStreamIndex, int typeIndex, [Out] AmMediaType inputType);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetOutputType(int outputStreamIndex, int typeIndex, [Out] AmMediaType outputType);

        /// <summary>
        /// LPStruct marshals the AmMediaType class as a pointer to its native layout;
        /// DmoSetTypeFlags values such as TestOnly go alongside it.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int SetInputType(int inputStreamIndex, [In, MarshalAs(UnmanagedType.LPStruct)] AmMediaType inputType, DmoSetTypeFlags setTypeFlags);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int SetOutputType(int outputStreamIndex, [In, MarshalAs(UnmanagedType.LPStruct)] AmMediaType outputType, DmoSetTypeFlags setTypeFlags);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetInputCurrentType(int inputStreamIndex, [Out] AmMediaType inputType);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetOutputCurrentType(int outputStreamIndex, [Out] AmMediaType outputType);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetInputSizeInfo(int inputStreamIndex, out int size, out int maxLookahead, out int alignment);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetOutputSizeInfo(int outputStreamIndex, out int size, out int alignment);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetInputMaxLatency(int inputStreamIndex, out long maxLatency);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int SetInputMaxLatency(int inputStreamIndex, long maxLatency);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Flush();

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Discontinuity(int inputStreamIndex);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int AllocateStreamingResources();

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int FreeStreamingResources();

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetInputStatus(int inputStreamIndex, out DmoInputStatusFlags inputStatusFlags);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int ProcessInput(int inputStreamIndex, IMediaBuffer inputBuffer, DmoInputDataBufferFlags inputBufferFlags, long timestamp, long timelength);

        /// <summary>
        /// Both directions are marshalled, so the status, timestamp and length written by native
        /// code reach the caller's array; SizeParamIndex = 1 links the array length to
        /// outputBufferCount.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int ProcessOutput(DmoProcessOutputFlags outputFlags, int outputBufferCount, [In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] DmoOutputDataBuffer[] outputBuffers, out int status);

        /// <summary>
        /// The bool is marshalled as a 4-byte Win32 BOOL.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Lock([MarshalAs(UnmanagedType.Bool)] bool acquireLock);
    }
}
